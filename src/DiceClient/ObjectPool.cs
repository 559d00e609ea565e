using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DiceClient
{
	public class ObjectPool
	{
        static Dictionary<string, Material> dicParticleMat = new Dictionary<string, Material>();
        Dictionary<string, List<GameObject>> dicPool = new Dictionary<string, List<GameObject>>();

        public GameObject Create(string name, string path, int count = 1, bool allInactive = false, Transform parent = null)
        {
            // 동일한 키값이 이미 존재하는 경우
            if (dicPool.ContainsKey(name))
            {
                if (count > 1)
                    return null;

                return GetObject(name);
            }
            
            UnityEngine.Object asset = ResourceMgr.Instance.LoadFromAssetBundle("prefab", path);
            if (asset == null) return null;

            dicPool.Add(name, new List<GameObject>());
            for (int i = 0; i < count; i++)
            {
                GameObject gObj = ResourceMgr.Instance.Instantiate(ref asset) as GameObject;
                if (gObj == null) 
                    return null;
                
                gObj.name = name;
                if (allInactive)
                    gObj.SetActive(false);
                else
                {
                    if (count > 1)
                        gObj.SetActive(false);
                }
                
                if (gObj.GetComponent<tk2dSprite>() != null)
                    gObj.GetComponent<tk2dSprite>().ForceBuild();

                if (parent != null)
                {
                    gObj.transform.parent = parent;
                }

                List<ParticleSystemRenderer> listParticles = new List<ParticleSystemRenderer>();
                listParticles.AddRange(gObj.GetComponents<ParticleSystemRenderer>());
                listParticles.AddRange(gObj.GetComponentsInChildren<ParticleSystemRenderer>());

                for (int j = 0; j < listParticles.Count; j++)
                {
                    ParticleSystemRenderer particle = listParticles[j];
                    Material mat = particle.material;

                    if (dicParticleMat.ContainsKey(mat.name))
                    {
                        particle.sharedMaterial = dicParticleMat[mat.name];
                    }
                    else
                    {
                        dicParticleMat[mat.name] = mat;
                        particle.sharedMaterial = dicParticleMat[mat.name];
                    }
                }

                dicPool[name].Add(gObj);
            }

            GameObject go = dicPool[name][0];
            if (allInactive == false && count > 1)
                go.SetActive(true);

            return go;
        }

        static Predicate<GameObject> searchObjectPredicate;
        /// <summary>
        /// 비활성화된 오브젝트를 리턴.
        /// Active 된 상황에서 Object를 가져오면 null을 리턴하게됨.
        /// </summary>
        public GameObject GetObject(string name, bool inactive = false)
        {
            if (!dicPool.ContainsKey(name))
                return null;

            List<GameObject> objs = dicPool[name];
            if (searchObjectPredicate == null)
            {
                searchObjectPredicate = x => {
                    return !x.activeSelf;
                };
            }

            GameObject go = objs.Find(searchObjectPredicate);
            if (go != null && inactive == false)
                go.SetActive(true);

            return go;
        }

        public List<GameObject> GetObject(string name, int count, bool inactive = true)
        {
            if (!dicPool.ContainsKey(name))
                return null;

            if (count > dicPool[name].Count)
                return null;

            List<GameObject> list = new List<GameObject>();
            for (int i = 0; i < count; i++)
            {
                GameObject go = dicPool[name][i];
                if (go == null)
                    continue;

                go.SetActive(!inactive);
                list.Add(go);
            }

            return list;
        }

        public List<GameObject> GetAllObject(string name, bool inactive = true)
        {
            if (!dicPool.ContainsKey(name))
                return null;

            if (inactive == true)
            {
                for (int i = 0; i < dicPool[name].Count; i++)
                {
                    GameObject go = dicPool[name][i];
                    if (go == null) continue;
                    go.SetActive(false);
                }
            }

            return dicPool[name];
        }

        public void Return(GameObject gObj)
        {
            gObj.SetActive(false);
        }

        public void ReturnAllObjs(string name)
        {
            GetAllObject(name, true);
        }

        public void Delete(string name)
        {
            if (!dicPool.ContainsKey(name))
                return;

            for (int i = 0; i < dicPool[name].Count; i++)
                GameObject.Destroy(dicPool[name][i]);

#if UNITY_EDITOR
            Debug.Log("dicPool[" + name + "].Count : " + dicPool[name].Count);
#endif // UNITY_EDITOR

            dicPool.Remove(name);

#if UNITY_EDITOR
            Debug.Log("dicPool.Count : " + dicPool.Count);
#endif // UNITY_EDITOR

        }

        public void Clear()
        {
            foreach (var i in dicPool)
            {
                for (int j = 0; j < i.Value.Count; j++)
                    GameObject.Destroy(i.Value[j]);
            }
            dicPool.Clear();
        }

        public bool Contain(string name, string path, int count = 1)
        {
            if (dicPool.ContainsKey(name))
            {
                if (count > 1)
                    return false;

                return true;
            }
            return false;
        }
	}
}
