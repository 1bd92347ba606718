/*
 * Keeps pools of inactive effect instances, so effects can be reused instead of instantiated each
 * time. Pools are queues keyed by prefab name and kept on the singleton instance. Each
 * CreateFxEffect overload first asks GetFromPull for a free instance whose owner matches, and
 * instantiates the prefab only when none is found. Release, ReleaseAfterTime and
 * ReleaseOrDestroyGameObject hand effects back: PoolEffect deactivates them and parents them under
 * trans. Awake must have set trans on the live instance before any pooling or timed release.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class FXPoolController : Singleton<FXPoolController>
{
    [HideInInspector]
    public Transform trans;
    Dictionary<string, LinkedList<Transform>> fxEffectsPool;
    /// <summary>
    /// Keys are prefab names without Unity's "(Clone)" suffix. Each queue holds inactive
    /// PoolableEffect instances parented under trans.
    /// </summary>
    Dictionary<string, Queue<PoolableEffect>> reusablePool = new Dictionary<string, Queue<PoolableEffect>>();

    /// <summary>
    /// Gives null instead of throwing when no controller instance exists.
    /// </summary>
    public static Transform Transform
    {
        get
        {
            if (instance != null)
                return instance.trans;

            return null;
        }
    }


    /// <summary>
    /// When the pool has no match, a new instance is made and attached with SetParent(parent,
    /// true), which keeps its world position. A pooled instance already has its position and
    /// rotation set by GetFromPull, so it only needs its parent.
    /// </summary>
    public static T CreateFxEffect<T>(T prefab, Transform parent, Vector3 position, Quaternion rotation, int ownerid = -1) where T : Component
    {
        if (prefab == null)
            return null;

        Transform childTransform = GetFromPull(prefab.name, position, rotation, ownerid);

        if (childTransform == null)
        {
            //no effect is free? create new one;
            T obj = Instantiate(prefab, position, rotation);
            obj.transform.SetParent(parent, true);
            return obj;
        }
        else
        {

            //just pulling the effect
           childTransform.parent = parent;
           
            return childTransform.GetComponent<T>();
        }
    }    

    /// <summary>
    /// No position or parent is applied here. A pooled instance is activated inside GetFromPull,
    /// and a new one keeps its prefab transform.
    /// </summary>
    public static T CreateFxEffect<T>(T prefab) where T : MonoBehaviour
    {
        if (prefab == null)
        {
            Debug.LogError("Null prefab for fxEffect(2)!");
            return null;
        }

        Transform childTransform = GetFromPull(prefab.name, true);

        if (childTransform == null)
        {
            //no effect is free? create new one;
            var obj = Instantiate(prefab);
            return obj;
        }
        else
        {
            return childTransform.GetComponent<T>();
        }
    }

    public static Transform CreateFxEffect(Transform prefab, Transform parent, Vector3 position, Quaternion rotation, int ownerId)
    {
        if (prefab == null)
        {
            Debug.LogError("Null prefab for fxEffect(3)! with parent target" + parent);
            return null;
        }

        Transform effect = GetFromPull(prefab.name, position, rotation, ownerId);

        if (effect == null)
        {
            //no effect is free? create new one;
            effect = Instantiate(prefab, position, rotation);
        }

        // The parent is assigned for both pooled and newly instantiated effects.
        effect.parent = parent;
        return effect;
    }

    public static Transform CreateFxEffect(Transform prefab)
    {
        Transform childTransform = GetFromPull(prefab.name);

        if (childTransform == null)
        {
            //no effect is free? create new one;
            childTransform = Instantiate(prefab);
        }

        return childTransform;
    }
    public static void ReleaseOrDestroyGameObject(Component effect)
    {
        if (effect == null) return;
        PoolableEffect pe = effect.GetComponent<PoolableEffect>();
        if (pe)
        {
            pe.Release();
        }
        else
        {
            Destroy(effect.gameObject);
        }
    }
    /// <summary>
    /// Returns false, after destroying the object, when there is no controller to pool into.
    /// </summary>
    public static bool Release(Transform effect)
    {
        if (instance == null)
        {
            Destroy(effect.gameObject);
            return false;
        }

        // Matches the key GetFromPull looks up by prefab.name. For example, "Spark(Clone)" is
        // stored under "Spark".
        string effectname = effect.name.Replace("(Clone)", string.Empty);
        PoolableEffect pe = effect.GetComponent<PoolableEffect>();

        // just simply return into a reusable pool
        if (pe)
        {
            Queue<PoolableEffect> list;
            if (instance.reusablePool.TryGetValue(effectname, out list))
            {
                PoolEffect(pe, list);
            }
            else
            {
                // The first release of a given name creates its queue.
                list = new Queue<PoolableEffect>();
                PoolEffect(pe, list);
                instance.reusablePool[effectname] = list;
            }
        }

        return true;

    }

    private static IEnumerator ReleaseAfterTimeCorutine(Transform effect, float time)
    {
        yield return new WaitForSeconds(time);
        Release(effect);
    }
    /// <summary>
    /// Moves the effect under the pool root at once, so destroying its old parent during the wait
    /// does not destroy it too. The coroutine runs on the instance, so a live controller is
    /// required.
    /// </summary>
    public static void ReleaseAfterTime(Transform effect, float time)
    {
        if (effect != null)
        {
            effect.parent = instance.trans;
            instance.StartCoroutine(FXPoolController.ReleaseAfterTimeCorutine(effect, time));
        }
    }

    static void PoolEffect(PoolableEffect effect, Queue<PoolableEffect> list)
    {
        effect.gameObject.SetActive(false);
        effect.transform.parent = instance.trans;
        list.Enqueue(effect);
    }

    /// <summary>
    /// Position and rotation are set before SetActive(true), so the effect turns on at its new
    /// place.
    /// </summary>
    public static Transform GetFromPull(string name, Vector3 position, Quaternion rotation, int ownerid = -1)
    {
        Transform fx = GetFromPull(name, false, ownerid);
        if (fx != null)
        {
            fx.position = position;
            fx.rotation = rotation;
            fx.gameObject.SetActive(true);
        }
        return fx;
    }

    //pull out single effect
    public static Transform GetFromPull(string name, bool activate = true, int ownerid = -1)
    {
        Queue<PoolableEffect> list;

        if (instance != null && instance.reusablePool.TryGetValue(name, out list))
        {          
            PoolableEffect item = null;

            //find suitable one, skipping effects from other owner
            for (int i = 0; i < list.Count; i++)
            {
                item = list.Dequeue();
                if (item.ownerId < 0 //any effect
                    || item.ownerId == ownerid) //compatible effect
                    break;
                else //releasing effect of other owner
                {
                    list.Enqueue(item);
                    item = null;
                }
            }

            if (item != null)
            {
                // Any exception from Initialize or activation is logged, and null is returned
                // instead of the item.
                try
                {
                    item.Initialize();
                    if (activate)
                        item.GameObject.SetActive(true);
                }
                catch (Exception e)
                {
                    Debug.LogError("error getting " + name + e.Message + e.StackTrace);
                    return null;
                }
                return item.Transform;
            }
        }

        return null;
    }
     
    //Call to precach textures etc
    public static void PreloadEffect(Transform effectPrefab)
    {
        if (effectPrefab == null) return;
        // Goes through the pool, so a free pooled instance is reused if one exists.
        Transform item = CreateFxEffect(effectPrefab);
        Renderer[] renderers = item.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i].sharedMaterial != null && renderers[i].sharedMaterial.HasProperty("_MainTex"))
            {
                renderers[i].sharedMaterial.LoadTextureIntoGPU("_MainTex");
            }
        }
        // Returns the instance to the pool if it has a PoolableEffect; otherwise it is destroyed.
        ReleaseOrDestroyGameObject(item);
    }    

    protected override void Awake()
    {
        base.Awake();

        // Only the live singleton stores its own transform as the pool root.
        if (this != instance)
            return;

        trans = transform;
    }
}
