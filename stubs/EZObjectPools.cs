// Stand-in for the EZObjectPools asset (EZObjectPool, PooledObject): a plain stand-in written from the
// callers (GameController, CharacterPattern, Alliance, Enemy), not the asset's code.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    /// <summary>
    /// A fixed pool of inactive copies of Template, made as children of the pool at Awake.
    /// </summary>
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public int PoolSize;
        public List<GameObject> ObjectList = new List<GameObject>();

        /// <summary>
        /// Each copy is activated once before it is deactivated, so it has had its first OnEnable.
        /// </summary>
        void Awake()
        {
            for (int i = 0; i < PoolSize; i++)
            {
                GameObject obj = Instantiate(Template, transform, false);
                obj.AddComponent<PooledObject>().ParentPool = this;
                obj.SetActive(true);
                obj.SetActive(false);
                ObjectList.Add(obj);
            }
        }

        /// <summary>
        /// Places and activates the first free (inactive, not destroyed) object; false when none is free.
        /// </summary>
        public bool TryGetNextObject(Vector3 pos, Quaternion rot, out GameObject obj)
        {
            foreach (GameObject item in ObjectList)
            {
                if (item != null && !item.activeSelf)
                {
                    item.transform.position = pos;
                    item.transform.rotation = rot;
                    item.SetActive(true);
                    obj = item;
                    return true;
                }
            }
            obj = null;
            return false;
        }
    }

    /// <summary>
    /// Marks an object as a pool's, so it can be given back under ParentPool.
    /// </summary>
    public class PooledObject : MonoBehaviour
    {
        public EZObjectPool ParentPool;
    }
}
