/*
 * Plays pooled particle effects by name, either at a local position or attached to a parent, and
 * returns non-looping ones to the pool after the system's main duration. Create registers a name
 * and prefab path with the pool, and the other methods look effects up by that name. Returns to
 * the pool run in coroutines on this singleton, optionally after a delay. Stop and the
 * ReturnAllObjsToPool overloads send objects back early.
 */
using UnityEngine;
using System.Threading;
using System.Collections;
using System.Collections.Generic;

namespace DiceClient
{
    public class EffectMgr : MonoSingleton<EffectMgr>
    {
        private Timer timer;
        private ObjectPool pool = new ObjectPool();

        public void Create(string name, string path, int count)
        {
            pool.Create(name, path, count, true);
        }

        // 위치를 지정하고 생성한다.
        public ParticleSystem Play(string name, Vector3 pos, bool loop = false, bool isUICamera = false)
        {
            // Returns null when the pool yields no object for the name or the object has no
            // ParticleSystem.
            GameObject obj = pool.GetObject(name, false);

            if (obj == null)
            {
                return null;
            }

            // For UI use, the object is moved under the UI root and its transform is reset before
            // pos is applied as a local position.
            if (isUICamera)
            {
                obj.transform.parent = MonoSingleton<UIMgr>.Instance.UIRoot.transform;
                Helper.InitialTransform(obj);
            }

            ParticleSystem ps = obj.GetComponent<ParticleSystem>();


            if (ps == null)
            {
                return null;
            }

            // Stop(name) fetches an object under this name from the pool, stops it and returns it,
            // before the new one is positioned and played.
            Stop(name);

            ps.transform.localPosition = pos;

            ps.Play();
            Animation a = ps.GetComponent<Animation>();

            if (a != null)
            {
                a.Play();
            }

            // Returned automatically after main.duration only when neither the system nor the
            // caller asks for looping; looping effects stay until Stop is called.
            if (!ps.main.loop && !loop)
            {
                StartCoroutine(ReturnToPool(obj, ps.main.duration));
            }

            return ps;
        }

        // 소속(parent)를 지정하고 위치를 조정한다.
        public ParticleSystem AttachPlay(string name, Transform parent, Vector3 addPos, bool loop = false)
        {
            GameObject obj = pool.GetObject(name, false);

            if (obj == null)
            {
                return null;
            }

            ParticleSystem ps = obj.GetComponent<ParticleSystem>();
            if (ps == null)
            {
                return null;
            }

            // Takes the parent's layer, then uses addPos as its local offset with identity
            // rotation and unit scale.
            ps.transform.SetParent(parent);
            Helper.ChangeLayers(obj, parent.gameObject.layer);

            Helper.InitialTransform(ps.gameObject, addPos, Quaternion.identity, Vector3.one);
            ps.Play();

            if (!ps.main.loop && !loop)
            {
                StartCoroutine(ReturnToPool(obj, ps.main.duration));
            }

            return ps;
        }

        // 이펙트를 멈춘다.
        public void Stop(string name)
        {
            GameObject obj = pool.GetObject(name);

            if (obj == null)
            {
                return;
            }

            ParticleSystem ps = obj.GetComponent<ParticleSystem>();

            if (ps == null)
            {
                return;
            }

            ps.Stop();

            pool.Return(ps.gameObject);
        }

        // 이펙트를 멈춘다.
        public void Stop(ParticleSystem ps)
        {
            // Detaches and resets position before returning, matching what ReturnToPool does.
            ps.Stop();
            ps.transform.SetParent(null);
            ps.transform.localPosition = Vector3.zero;

            pool.Return(ps.gameObject);
        }

        /// <summary>
        /// Returns 0 when the name or its ParticleSystem can't be found.
        /// </summary>
        public float GetDuration(string name)
        {
            GameObject obj = pool.GetObject(name);

            if (obj == null)
            {
                return 0;
            }

            ParticleSystem ps = obj.GetComponent<ParticleSystem>();

            if (ps == null)
            {
                return 0;
            }

            return ps.main.duration;
        }

        public Vector3 GetLocalPos(string name)
        {
            GameObject obj = pool.GetObject(name);

            if (obj == null)
            {
                return Vector3.zero;
            }

            ParticleSystem ps = obj.GetComponent<ParticleSystem>();

            if (ps == null)
            {
                return Vector3.zero;
            }

            return ps.transform.localPosition;
        }

        // 이펙트를 풀로 보낸다.
        private IEnumerator ReturnToPool(GameObject obj, float delay)
        {
            // Runs on this singleton, so it stops if the singleton's object is deactivated or
            // destroyed.
            yield return new WaitForSeconds(delay);

            obj.transform.localPosition = Vector3.zero;
            obj.transform.SetParent(null);
            pool.Return(obj);
        }

        /// <summary>
        /// Delayed form: waits delay seconds, then returns every object under the name.
        /// </summary>
        public void ReturnAllObjsToPool(string name, float delay)
        {
            StartCoroutine(IEReturnAllObjsToPool(name, delay));
        }

        public void ReturnAllObjsToPool(string name)
        {
            pool.ReturnAllObjs(name);
        }

        private IEnumerator IEReturnAllObjsToPool(string name, float delay)
        {
            yield return new WaitForSeconds(delay);
            pool.ReturnAllObjs(name);
        }


        public void Clear()
        {
            pool.Clear();
        }
    }
}
