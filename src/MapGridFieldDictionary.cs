/*
 * Declares a serializable dictionary keyed by Vector2 with IMapGridField values.
 */
using System;

using UnityEngine;


[Serializable]
public class MapGridFieldDictionary : SerializableDictionary<Vector2, IMapGridField> { }
