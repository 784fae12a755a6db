/*
 * Sends a pooled object back to its pool after time seconds. OnSpawn starts DestroyCoroutine by
 * its string name, so DestroyImmediate can stop the same coroutine and despawn at once. At 60 fps,
 * a time of 0.5 takes about 30 frames.
 */
namespace QuickPool
{
    using System.Collections;
    using UnityEngine;

    public class DespawnIn : MonoBehaviour
    {
        private string destroyCoroutineText = "DestroyCoroutine";
        public float time;
        private float passed;

        public void OnSpawn()
        {
            StartCoroutine (this.destroyCoroutineText);
        }

        private IEnumerator DestroyCoroutine()
        {
            while (true)
            {
                if (this.passed >= this.time)
                {
                    break;
                }

                this.passed += Time.deltaTime;
                yield return -1;
            }

            // Resetting passed lets the next spawn of this reused object count from zero.
            this.passed = 0;

            this.transform.SetParent (null);
            this.gameObject.Despawn();
        }

        public void DestroyImmediate()
        {
            StopCoroutine(this.destroyCoroutineText);
            this.passed = 0;
            this.gameObject.Despawn();
        }
    }
}
