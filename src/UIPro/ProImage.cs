/*
 * Extends the UI Image so that, once the colour is set often enough, the colour moves from vertex
 * colour into a per-image copy of the material, and so that the drawn geometry can come from the
 * sprite's own outline or from an assigned mesh. The colour setter counts calls and, from the
 * third, calls TryToSetDynamicMaterial. SetDynamicMaterial picks the material and seeds
 * dynamicColor, and after that colour writes go to the material property instead of base.color.
 * Awake resolves the two shared shaders before any material is built from them. OnPopulateMesh
 * stretches the chosen geometry over the pixel-adjusted rect.
 */
using System;
using Foundation.Databinding;
using UnityEngine;
using UnityEngine.UI;

namespace UIPro
{
    [AddComponentMenu("UIPro/ProImage")]
    public class ProImage : Image
    {
        public enum MeshMode { Default, FromSprite, ForceMesh }

        [HideInInspector] public bool dynamicColored = false;
        [HideInInspector] public MeshMode meshMode;
        [HideInInspector] public Mesh forceMesh;
        [HideInInspector] public bool calculateMeshCenter;
        [HideInInspector] public bool useClippingRect;
        public Action<Vector2> onMeshCenterCalculated;
        

        private static Shader defaultUIShader;
        private static Shader defaultUIClippingRectShader;
        private int changeColorCallsNumber;
        private ProMaterialOverrideBinder proMatBinder;
        private bool isMaterialSetFromProMatBinder;
        private Vector2 meshCenter;
 
        private const int minCallsForDynamicColor = 3;
        public const string materialColorPropertyDefaultName = "_Color";
        [HideInInspector] public string materialColorPropertyName = materialColorPropertyDefaultName;
        
        /// <summary>
        /// Used only while dynamicColored is true; SetDynamicMaterial seeds it from the material so
        /// the getter and the material agree.
        /// </summary>
        private Color dynamicColor = Color.white;

        /// <summary>
        /// Always the vertex colour stored by Image, even while the new color property is reporting
        /// the material colour.
        /// </summary>
        public Color baseColor { get { return base.color; } }

        public new Color color
        {
            get
            {
                if (dynamicColored)
                {
                    return dynamicColor;
                }
                return base.color;
            }

            set
            {
                // One or two sets stay on vertex colour; the third and later switch to a material
                // copy, since repeated changes suggest animated colour.
                changeColorCallsNumber++;
                if (changeColorCallsNumber >= minCallsForDynamicColor)
                {
                    TryToSetDynamicMaterial();
                }

                // A binder can gain its material after SetDynamicMaterial ran, so each set checks
                // again, but adopts it only once.
                if (proMatBinder != null && !isMaterialSetFromProMatBinder && proMatBinder.Material != null)
                {
                    material = proMatBinder.Material;
                    isMaterialSetFromProMatBinder = true;
                }

                if (dynamicColored)
                {
                    dynamicColor = value;
                    // Writes to the material property named by materialColorPropertyName, so the
                    // material's shader must expose it.
                    material.SetColor(materialColorPropertyName, dynamicColor);
                }
                else
                {
                    base.color = value;
                }
            }
        }

        protected override void Awake()
        {
            // The shaders are static, so the lookup runs once for all instances; the GUICommon
            // singleton is the fallback when Shader.Find returns nothing.
            if (!defaultUIShader)
            {
                defaultUIShader = Shader.Find("Galmetec/GUI/Colored");
            }

            if (!defaultUIShader)
            {
                defaultUIShader = PersistentSingleton<GUICommon>.instance.defaultUIShader;
            }

            if (!defaultUIClippingRectShader)
            {
                defaultUIClippingRectShader = Shader.Find("Galmetec/GUI/ColoredWithClipingRect");
            }

            if (!defaultUIClippingRectShader)
            {
                defaultUIClippingRectShader = PersistentSingleton<GUICommon>.instance.defaultUIClippingRectShader;
            }

            base.Awake();

            //if dynamicColored - create a new material copy => changes will be applied to this unit only
            if (dynamicColored)
            {
                SetDynamicMaterial();
            }
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            if (meshMode == MeshMode.Default)
            {
                base.OnPopulateMesh(toFill);
            }
            else if (meshMode == MeshMode.FromSprite)
            {
                // The sprite is stretched to the whole rect regardless of its native size.
                Rect r = GetPixelAdjustedRect();
                toFill.Clear();
                // Maps sprite vertices from units around the pivot to rect pixels. Example: a 100
                // px wide sprite at 100 pixels per unit with pivot x 50 in a 200 px rect gives v.x
                // 0.5 and v.z 0.005, so vertex x -0.5 lands on r.xMin and 0.5 on r.xMin + 200.
                Vector4 v = new Vector4(sprite.pivot.x, sprite.pivot.y, sprite.rect.width / r.width,
                                        sprite.rect.height / r.height) / sprite.pixelsPerUnit;

                meshCenter = new Vector2();
                for (int i = 0; i < sprite.vertices.Length; ++i)
                {
                    Vector3 v2 = new Vector3((sprite.vertices[i].x + v.x) / v.z + r.xMin,
                                             (sprite.vertices[i].y + v.y) / v.w + r.yMin, 0);
                    // Uses the overriding color, so a dynamically coloured image passes
                    // dynamicColor as vertex colour too.
                    toFill.AddVert(v2, color, sprite.uv[i]);
                }
                for (int i = 0; i < sprite.triangles.Length; i += 3)
                {
                    toFill.AddTriangle(sprite.triangles[i], sprite.triangles[i + 1], sprite.triangles[i + 2]);
                }
            }
            else if (meshMode == MeshMode.ForceMesh && forceMesh)
            {
                Rect r = GetPixelAdjustedRect();
                toFill.Clear();

                // Shifts the mesh bounds to start at zero, then scales the bounds size to the rect
                // size, so the mesh fills the rect exactly.
                Vector4 v = new Vector4(-forceMesh.bounds.min.x, -forceMesh.bounds.min.y,
                                        forceMesh.bounds.size.x / r.width, forceMesh.bounds.size.y / r.height);

                Vector3[] vertices = forceMesh.vertices;
                // The uv array is indexed by vertex, so the mesh needs one uv per vertex.
                Vector2[] uv = forceMesh.uv;
                int[] triangles = forceMesh.triangles;

                for (int i = 0; i < vertices.Length; ++i)
                {
                    Vector3 v2 = new Vector3((vertices[i].x + v.x) / v.z + r.xMin, (vertices[i].y + v.y) / v.w + r.yMin, 0);
                    toFill.AddVert(v2, color, uv[i]);
                }

                for (int i = 0; i < triangles.Length; i += 3)
                {
                    toFill.AddTriangle(triangles[i], triangles[i + 1], triangles[i + 2]);
                }
            }
            else
            {
                // Reached when meshMode is ForceMesh but no mesh is assigned.
                base.OnPopulateMesh(toFill);
            }
        }

        private void TryToSetDynamicMaterial()
        {
            if (dynamicColored)
            {
                return;
            }

            SetDynamicMaterial();
        }

        private void SetDynamicMaterial()
        {
            // Outside play mode nothing changes, so edit mode never creates material instances.
            if (!Application.isPlaying)
            {
                return;
            }

            proMatBinder = GetComponent<ProMaterialOverrideBinder>();

            if (proMatBinder != null && proMatBinder.Material != null)
            {
                material = proMatBinder.Material;
                isMaterialSetFromProMatBinder = true;
            }
            //I am using name, because Unity do not have reliable default shaders list which you than can compare with
            else if (material == null || material.name == "Default UI Material")
            {
                material = new Material(useClippingRect ? defaultUIClippingRectShader : defaultUIShader);
            }
            else
            {
                // Copies the assigned material so colour changes affect only this image.
                material = new Material(material);
            }

            // The starting colour comes from the material, not from base.color.
            dynamicColor = material.GetColor(materialColorPropertyName);
            dynamicColored = true;
        }
    }
}
