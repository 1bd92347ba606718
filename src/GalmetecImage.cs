/*
 * A UI Image subclass that adds only a parameterless constructor.
 */
using UnityEngine;
using UnityEngine.UI;

public class GalmetecImage : UnityEngine.UI.Image {
    public GalmetecImage() {
    }
}
