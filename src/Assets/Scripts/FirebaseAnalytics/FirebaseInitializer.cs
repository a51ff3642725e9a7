using System;
using Firebase;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 초기화 1 : Firebase
/// Firebase 의 초기화가 서비스를 시작하는데 필요한지 체크 한다.
/// </summary>
public static class FirebaseInitializer
{
    private static DependencyStatus dependencyStatus;
    private static bool initialized = false;
    private static List<Action<DependencyStatus>> initializedMethods = new List<Action<DependencyStatus>>();

    /// <summary>
    /// FIrebase 초기화
    /// </summary>
    /// <param name="initializedMethod"> 초기화가 되면 호출될 함수 </param>
    /// <remarks>
    /// 초기화 되지 않았다면, 함수를 호출해 두었다가, 
    /// 함수의 실행이 끝나면 호출을 해준다.
    /// </remarks>
    public static void Initialize(Action<DependencyStatus> initializedMethod)
    {
        lock (initializedMethods)
        {
            // Once the check has finished, the callback runs right away on the caller's thread
            // with the stored status and is not queued.
            if (initialized == true)
            {
                initializedMethod(dependencyStatus);
                return;
            }

            initializedMethods.Add(initializedMethod);

            // lock의 중첩을 피하기 위하여 ContinueWith에서 dependencyStatus를 할당한다.
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                lock (initializedMethods)
                {
                    // The status and flag are set under the same lock as the queue, so a caller is
                    // either queued before this point or sees the final status.
                    dependencyStatus = task.Result;
                    initialized = true;

                    CallInitializedMethods();
                }
            });
        }
    }

    private static void CallInitializedMethods()
    {
        // C# locks are reentrant, so locking again from inside the continuation's lock does not
        // deadlock.
        lock (initializedMethods)
        {
            foreach (Action<DependencyStatus> initializedMethod in initializedMethods)
            {
                initializedMethod(dependencyStatus);
            }

            // Clearing makes each queued callback run only once.
            initializedMethods.Clear();
        }
    }
}
