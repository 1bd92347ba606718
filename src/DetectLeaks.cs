/*
 * Counts the live instances of each MyMonoBehaviour subclass by type name and prints them on key
 * presses. Each constructor increments a shared static count and each finalizer decrements it.
 * Both lock that dictionary because finalizers run on the GC thread. In Update, G forces a garbage
 * collection, R unloads unused assets and P prints a report sorted from the largest value down.
 * The P report then snapshots the counts so the next report can show the change since this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DetectLeaks : MyMonoBehaviour
{
    public bool sortByObjectsCountChange;
    List<KeyValuePair<string,int>> myList = new List<KeyValuePair<string, int>>();
    /// <summary>
    /// Counts as of the last P report. It is empty until the first report, so the first change
    /// report shows raw counts.
    /// </summary>
    DictionaryIntValue<string> lastDictionary = new DictionaryIntValue<string>();
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.G))
        {
            GC.Collect();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            Resources.UnloadUnusedAssets();
        }

        // The lock statement is the unbraced body of this if, so only the P report takes the lock.
        if (Input.GetKeyDown(KeyCode.P))
        lock (MyMonoBehaviour.objectsCount)
        {
            StringBuilder s = new StringBuilder();
            myList = new List<KeyValuePair<string, int>>();
            try
            {
                // The dictionary is locked while the report is built; if enumeration still fails,
                // the report is dropped and must be retried.
                foreach (var item in MyMonoBehaviour.objectsCount)
                {
                    // In change mode every type is listed, including zero and negative changes;
                    // e.g. 10 at the last report and 14 now gives 4. Otherwise only types with a
                    // positive count are listed.
                    if (sortByObjectsCountChange)
                    {
                        if (lastDictionary.ContainsKey(item.Key))
                        {
                            myList.Add(new KeyValuePair<string, int>(item.Key, item.Value - lastDictionary[item.Key]));
                        }
                        else
                        {
                            myList.Add(new KeyValuePair<string, int>(item.Key, item.Value));
                        }
                    }
                    else if (item.Value > 0)
                    {
                        myList.Add(new KeyValuePair<string, int>(item.Key, item.Value));
                    }
                }
            }
            catch (Exception)
            {
                Debug.LogError("OutOfSynError, try again");
                return;
            }


            myList.Sort((firstPair, nextPair) =>
            {
                return nextPair.Value.CompareTo(firstPair.Value);
            }
            );
            foreach (var itemSorted in myList)
            {
                // Each line reads type, then current count, then the sort value, which is either
                // the change or the count itself.
                s.Append(itemSorted.Key).Append(": ").Append(MyMonoBehaviour.objectsCount[itemSorted.Key]).Append(": ").AppendLine(itemSorted.Value.ToString());
            }
            lastDictionary = new DictionaryIntValue<string>(MyMonoBehaviour.objectsCount.Count);
            foreach (var item in MyMonoBehaviour.objectsCount)
            {
                lastDictionary.Add(item.Key, item.Value);
            }
            Debug.Log(s);
        }
    }
}

public class DictionaryIntValue<T> : Hashtable { 
    public DictionaryIntValue() : base() { }
    public DictionaryIntValue(int c) : base(c) { }
    /// <summary>
    /// A missing key yields null from the Hashtable, which cannot be cast to int; TryGetValue
    /// reports it as false with 0 instead.
    /// </summary>
    public int this[T m]
    {
        get { return (int)base[m]; }
        set { base[m] = value; }
    }
    public bool TryGetValue(T key, out int v)
    {
        object o = base[key];
        v = 0;
        if (o == null)
            return false;

        v = (int)o;
        return true;
    }
}

public class MyMonoBehaviour : MonoBehaviour
{
    public static Dictionary<string, int> objectsCount = new Dictionary<string, int>();


    public MyMonoBehaviour() : base()
    {
        // The key is the runtime type's full name, so each subclass gets its own count.
        var s = GetType().ToString();
        lock (objectsCount)
        {
        if (objectsCount.ContainsKey(s))
        {
            objectsCount[s]++;
        }
        else
        {
            objectsCount[s] = 1;
        }
        }
    }
    /// <summary>
    /// Finalizers run on the GC thread, so the dictionary is locked while it is changed.
    /// </summary>
    ~MyMonoBehaviour()
    {
        var s = this.GetType().ToString();
        try
        {
            lock (objectsCount)
            {
            objectsCount[s]--;
            }

        }
        catch (Exception)
        {
            Debug.LogWarning("propably key not found");
        }
    }
}
