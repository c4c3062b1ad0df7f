/*
 * Lets any thread queue actions that run on the Unity main thread during the next Update of a
 * single runner instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnityMainThreadRunner : MonoBehaviour
{
    private readonly List<Action> _actions = new ();
    private readonly List<Action> _actionRunningThisUpdate = new ();
    private static UnityMainThreadRunner _instance;
    private static UnityMainThreadRunner Instance => _instance;
    
    public static void Run(Action actionToRun)
    {
        if (actionToRun == null)
        {
            return;
        }

        // Instance must already have awoken, or this throws; the lock guards the queue against
        // concurrent callers.
        lock (Instance._actions)
        {
            Instance._actions.Add(actionToRun);
        }
    }

    public static void RunCoroutine(IEnumerator coroutine)
    {
        Instance.StartCoroutine(coroutine);
    }
    
    private void Awake()
    {
        if (_instance != null)
        {
            // A second runner removes only this component, not its GameObject, and the first stays
            // the instance.
            Destroy(this);
            return;
        }

        _instance = this;
    }

    private void Update()
    {
        lock (_actions)
        {
            // Moving the queue out under the lock lets actions run without holding it; actions
            // queued meanwhile wait for the next frame.
            _actionRunningThisUpdate.AddRange(_actions);
            _actions.Clear();
        }

        for (int i = 0; i < _actionRunningThisUpdate.Count; i++)
        {
            try
            {
                _actionRunningThisUpdate[i]();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        _actionRunningThisUpdate.Clear();
    }
}
