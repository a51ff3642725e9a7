using UnityEngine;

/// <summary>
/// 튜토리얼의 스핀 방식 (터치, 자이로) 선택 화면.
/// </summary>
public class UITutorialSelectSpin : MonoBehaviour
{
}
