/*
 * Fires the callback only when storeVersion is set and differs from Application.version; an empty
 * storeVersion means no check.
 */
using System;
using UnityEngine;

/// <summary>
/// 스토어 버전과 클라이언트 버전을 비교한다.
/// </summary>
public class ClientVersionChecker : MonoBehaviour
{
    public string storeVersion = "";

    public void check(Action onVersionDifferent)
    {
        if (string.IsNullOrEmpty(storeVersion) == false && storeVersion != Application.version)
        {
            if (onVersionDifferent != null)
                onVersionDifferent();
        }
    }
}
