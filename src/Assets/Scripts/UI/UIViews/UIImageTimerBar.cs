using UnityEngine;

/// <summary>
/// 이미지 게이지 타이머 바.
/// </summary>
public class UIImageTimerBar : MonoBehaviour
{
}
