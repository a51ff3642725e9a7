// UIEquip 과 UIEquipInGame 이 가져다 쓰는 네임스페이스. 풀 타입들은 전역에 있다.
namespace UnityPoolContainer
{
    internal static class PoolNamespace
    {
    }
}
