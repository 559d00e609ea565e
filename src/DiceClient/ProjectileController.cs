/*
 * Moves a projectile from a start point to an end point along a curve. It keeps a fixed upward
 * push while a pull toward the target grows every frame. Fire sets it up and activates it. Update
 * moves it until it is within 0.5 units of the target, and then End calls the callback, hides the
 * object and zooms the camera out half a second later.
 */
using UnityEngine;

namespace DiceClient
{
    public class ProjectileController : MonoBehaviour
    {
        public delegate void Callback();

        private Transform transform;

        private Vector3 curPos;
        private Vector3 endPos;

        private bool start;

        private Vector3 startDir;
        private Vector3 dir;

        float initialSpeed;
        float startSpeed;
        float speed;

        Callback callback;

        void Update()
        {
            if (start == false)
                return;

            Vector3 pos = transform.position;

            Vector3 addDir = startDir * startSpeed + dir * speed;
            pos += addDir * Time.deltaTime;

            // The pull grows by 30 units/s every second (initialSpeed 10 × 3), while the upward
            // push stays at 5 units/s (0.5 × 10).
            speed += initialSpeed * 3f * Time.deltaTime;
            dir = Vector3.Normalize(endPos - transform.position);

            transform.position = pos;

            if (Vector3.Distance(endPos, transform.position) <= 0.5f)
            {
                End();
            }
        }

        public void Fire(Vector3 startPos, Vector3 endPos, Vector3 ownerLocalScale, Callback callback)
        {
            if (transform == null)
            {
                transform = GetComponent<Transform>();
            }

            this.curPos = startPos;
            this.endPos = endPos;

            startSpeed = initialSpeed = 10f;
            speed = 0f;

            float scaleRotY = 0.5f;

            startDir = Vector3.up * scaleRotY;
            dir = Vector3.Normalize(endPos - transform.position);

            transform.position = curPos;
            transform.localScale = ownerLocalScale;
            transform.rotation = Quaternion.identity;

            start = true;
            gameObject.SetActive(true);

            this.callback = callback;
        }

        void End()
        {
            // The camera zoom-out comes half a second after arrival.
            Invoke("ZoomOut", 0.5f);

            if (callback != null)
                callback();

            start = false;
            gameObject.SetActive(false);
        }

        private void ZoomOut()
        {
            MonoSingleton<CameraController>.Instance.ZoomOut();
        }
    }
}
