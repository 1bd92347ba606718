/*
 * Keeps a list of live UI elements created from one prefab under one parent, with a queue of
 * recycled elements that AddNew hands out again before loading new instances. The constructor
 * reads the prefab, asset type and parent from a ProListHelper, looking the prefab up in the
 * AssetList of the helper's scene. Remove and Clear take elements out and by default destroy their
 * GameObjects, while Recycle and RecycleAll call Recycle on the elements and queue them. Dispose
 * disposes live and queued elements and nulls the collections, so the instance cannot be used
 * afterwards.
 */
using System;
using System.Collections.Generic;
using Core.Enums;
using UnityEngine;
using Assets.Scripts.Utilities.Tutorial2;

namespace UIPro
{
    public class ProList<T> : IEnumerable<T> where T : ProListElement
    {
        private List<T> list = new List<T>();
        private Queue<T> recycledList = new Queue<T>();
        private GameObject elementPrefab;
        private AssetType elementAssetType;
        private RectTransform elementsParent;

        public ProList(ProListHelper proListHelper)
        {
            elementPrefab = FindPrefab(proListHelper);
            elementAssetType = proListHelper.assetType;
            elementsParent = proListHelper.GetComponent<RectTransform>();
        }

        public T this[int i]
        {
            get { return list[i]; }
        }

        public int Count
        {
            get { return list.Count; }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// A recycled element comes back as it is, so the position and rotation arguments only
        /// apply to newly loaded instances.
        /// </summary>
        public T AddNew(Vector3 elementPosition = default(Vector3), Quaternion elementRotation = default(Quaternion))
        {
            GameObject go = null;

            if (recycledList.Count > 0)
            {
                go = recycledList.Dequeue().gameObject;
            }
            else
            {
                go = AssetPool.LoadPrefabInstanceForGUI(elementPrefab, elementAssetType, elementPosition, elementRotation, elementsParent);
            }

            T t = go.GetComponent<T>();
            list.Add(t);
            return t;
        }

        /// <summary>
        /// containsCheck only gates the destroy: without it, List.Remove on an absent element does
        /// nothing but the GameObject is still destroyed when destroyGameObject is true.
        /// </summary>
        public void Remove(T element, bool containsCheck = false, bool destroyGameObject = true)
        {
            if (containsCheck)
            {
                if (Contains(element))
                {
                    list.Remove(element);
                    if (destroyGameObject)
                    {
                        RemoveElement(element);
                    }
                }
            }
            else
            {
                list.Remove(element);
                if (destroyGameObject)
                {
                    RemoveElement(element);
                }
            }
        }

        public void Clear(bool destroyGameObject = true)
        {
            // Runs backwards because each Remove shrinks the list; elements already in the recycle
            // queue are left untouched.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                //call dispose method on every element
                list[i].Dispose();
                Remove(list[i], false, destroyGameObject);
            }
        }

        /// <summary>
        /// The element leaves the live list but keeps its GameObject, ready for the next AddNew.
        /// </summary>
        public void Recycle(T element)
        {
            element.Recycle();
            recycledList.Enqueue(element);
            Remove(element, false, false);
        }

        public void RecycleAll()
        {
            // A forward loop is fine here since nothing is removed until list.Clear afterwards.
            for (int i = 0; i < list.Count; i++)
            {
                T element = list[i];
                element.Recycle();
                recycledList.Enqueue(element);
            }

            // Empties the live list without disposing, so the queued elements stay usable.
            list.Clear();
        }

        public bool Contains(T element)
        {
            return list.Contains(element);
        }

        public T[] ToArray()
        {
            return list.ToArray();
        }

        public void Dispose()
        {
            for (int i = list.Count - 1; i >= 0; i--)
            {
                list[i].Dispose();
                // Live elements are disposed but not destroyed.
                Remove(list[i], false, false);
            }

            list = null;
            elementPrefab = null;
            elementsParent = null;

            // Queued elements are disposed as well, since they are no longer reachable from the
            // live list.
            while (recycledList.Count > 0)
            {
                recycledList.Dequeue().Dispose();
            }

            recycledList.Clear();
            recycledList = null;
        }

        private GameObject FindPrefab(ProListHelper proListHelper)
        {
            AssetList assetList = null;

            // Only Common, Build and Gameplay provide an AssetList; None, Main, Menu and
            // GUIChestAndHeroHall leave it null, which logs an error and yields a null prefab; any
            // other value throws.
            switch (proListHelper.scene)
            {
                case SceneName.None:
                case SceneName.Main:
                case SceneName.Menu:
                    break;
                case SceneName.Common:
                    assetList = PersistentSingleton<GUICommon>.instance.AssetList;
                    break;
                case SceneName.Build:
                    assetList = Singleton<GUIBuild>.instance.AssetList;
                    break;
                case SceneName.Gameplay:
                    assetList = Singleton<GUIGameplay>.instance.AssetList;
                    break;
                case SceneName.GUIChestAndHeroHall:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (assetList == null)
            {
                Debug.LogError(string.Format("Specified scene: {0}, do not have AssetList component.", proListHelper.scene));
                return null;
            }

            return assetList.GetPrefab(proListHelper.prefabName);
        }

        private void RemoveElement(T element)
        {
            // Unity's bool conversion is false for destroyed objects, so an element already
            // destroyed elsewhere is skipped; Destroy itself takes effect at the end of the frame.
            if (element && element.gameObject)
            {
                UnityEngine.Object.Destroy(element.gameObject);
            }
        }
    }
}
