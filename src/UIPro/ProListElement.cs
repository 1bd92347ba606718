/*
 * Base view for list entries. Init runs once per instance and builds an empty key generator map,
 * which subclasses fill by overriding SetupKeyGenerators. UpdateView shows the object, and Recycle
 * drops the map and hides it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UIPro
{
    public class ProListElement : MonoBehaviour, IGUIViewModel, IInactiveButtonClickHandler
    {
        private bool isInit;
        public bool IsInit
        {
            get { return isInit; }
            private set { isInit = value; }
        }

        /// <summary>
        /// Keyed by button key; null until Init and again after Dispose.
        /// </summary>
        private Dictionary<string,Func<string>> inactiveClickKeyGenerators; // key = button key

        public Dictionary<string, Func<string>> InactiveClickKeyGenerators
        {
            get { return inactiveClickKeyGenerators; }
        }

        public virtual void Init(GUIViewModel parent)
        {
            // IsInit is never cleared, so after Recycle a second Init returns here and the map
            // stays null.
            if (IsInit)
            {
                return;
            }
            IsInit = true;
            SetupKeyGenerators();
        }

        public virtual void Prepare(GUIDataModel dataModel)
        {

        }

        public virtual void UpdateView()
        {
            gameObject.SetActive(true);
        }
        public virtual void Dispose()
        {
            inactiveClickKeyGenerators = null;
        }
        public virtual void Recycle()
        {
            Dispose();
            gameObject.SetActive(false);
        }
        public string GetInactiveClickKey(string buttonKey, Dictionary<string, Func<string>> generatorsDictionary)
        {
            // Resolves against the dictionary passed in, which need not be this element's own map.
            return GUIViewModel.ResolveInactiveButtonClick(buttonKey, generatorsDictionary);
        }

        public virtual void SetupKeyGenerators()
        {
            inactiveClickKeyGenerators = new Dictionary<string, Func<string>>();
        }
    }
}
