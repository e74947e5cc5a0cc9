/*
 * Lets code that isn't a MonoBehaviour start and stop coroutines on the shared Singleton instance,
 * which hosts them.
 */
using System.Collections;
using UnityEngine;

namespace Assets.Modules
{
    public class CoroutineManager : Singleton<CoroutineManager>
    {
        public CoroutineManager()
        {
        }

        public Coroutine CoroutineStart(IEnumerator coroutine)
        {
            return StartCoroutine(coroutine);
        }

        public void CoroutineStop(Coroutine coroutine)
        {
            StopCoroutine(coroutine);
        }
    }
}
