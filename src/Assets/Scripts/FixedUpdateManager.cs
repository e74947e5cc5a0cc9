/*
 * Runs a set of callbacks, each once per physics step, from the singleton's FixedUpdate. Adding
 * the same delegate again does not register it twice.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts
{
    public class FixedUpdateManager : Singleton<FixedUpdateManager>
    {
        private HashSet<Action> _actions = new HashSet<Action>();
        public void AddCallback(Action action)
        {
            _actions.Add(action);
        }

        private void FixedUpdate()
        {
            // Callbacks must not add or remove entries while this loop runs, since changing a
            // HashSet during enumeration throws.
            foreach (var a in _actions) 
            {
                a.Invoke();
            }
        }

        public void RemoveCallback(Action action)
        {
            _actions.Remove(action);
        }
    }

}
