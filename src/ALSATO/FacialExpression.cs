/*
 * Holds one facial-expression preset as a Unity asset: 29 blend shape weights and three shader
 * floats. The nested Settings class holds the values and does the work. It writes them to a
 * SkinnedMeshRenderer at fixed blend shape indices, blends two presets onto a renderer, reads a
 * renderer's current state back into a new Settings, and interpolates two Settings into a third.
 * The outer asset wraps one serialized Settings, exposes its values as read-only properties, and
 * forwards apply and blend calls after checking that the asset references are live. Every method
 * that reads or writes a mesh first passes the same compatibility check. Material values go to the
 * renderer's own material instance in play mode and to the shared material asset in edit mode.
 */
using UnityEngine;
using System.Text;

namespace ALSATO
{
    /// <summary>
    /// A collection of blend shapes settings that can be applied to a skinned mesh.
    /// Stores a collection of settings.
    /// The settings should be compatible with morph targets/blend shapes on skinned meshes (e.g. sharedmesh.Blendshapecount >= 29).
    /// </summary>
    [CreateAssetMenu(fileName = "FacialExpression", menuName = "Facial Expression", order = 101)]
    public class FacialExpression : ScriptableObject
    {
        /// <summary>
        /// Plain serializable data for one expression, so Unity stores it inside the asset while
        /// code can also create, read back or interpolate it without any asset. The apply, blend,
        /// read-back, Lerp and ToString methods each list every field by hand. A new field has to
        /// be added to each of them and given an index constant, or it will be silently left out of
        /// that path.
        /// </summary>
        [System.Serializable]
        public class Settings
        {
            /// <summary>
            /// The Range attributes limit only Inspector editing to 0–100. Values set from code,
            /// produced by Lerp or read back from a mesh are not held to that range by this class.
            /// </summary>
            [Header("Blend Shapes")]
            [Range(0f, 100f)]
            public float eyebrowRightAngry;
            [Range(0f, 100f)]
            public float eyebrowLeftAngry;
            [Range(0f, 100f)]
            public float eyebrowRightSad;
            [Range(0f, 100f)]
            public float eyebrowLeftSad;
            [Range(0f, 100f)]
            public float eyebrowRightSurprised;
            [Range(0f, 100f)]
            public float eyebrowLeftSurprised;
            [Range(0f, 100f)]
            public float blinkRight;
            [Range(0f, 100f)]
            public float blinkLeft;
            [Range(0f, 100f)]
            public float mouthSmileRight;
            [Range(0f, 100)]
            public float mouthSmileLeft;
            [Range(0f, 100f)]
            public float mouthSulkRight;
            [Range(0f, 100f)]
            public float mouthSulkLeft;
            [Range(0f, 100f)]
            public float mouthSmileOpen;
            [Range(0f, 100f)]
            public float mouthKiss;
            [Range(0f, 100f)]
            public float mouthOpen;
            [Range(0f, 100f)]
            public float mouthAngryLeft;
            [Range(0f, 100f)]
            public float mouthAngryRight;
            [Range(0f, 100f)]
            public float mouthTeethLeft;
            [Range(0f, 100f)]
            public float mouthTeethRight;
            [Range(0f, 100f)]
            public float mouthO;
            [Range(0f, 100f)]
            public float mouthBlow;
            [Range(0f, 100f)]
            public float blinkHappyLeft;
            [Range(0f, 100f)]
            public float blinkHappyRight;
            [Range(0f, 100f)]
            public float eyelidsDownLeft;
            [Range(0f, 100f)]
            public float eyelidsDownRight;
            [Range(0f, 100f)]
            public float eyelidsUpLeft;
            [Range(0f, 100f)]
            public float eyelidsUpRight;
            [Range(0f, 100f)]
            public float eyebrowsBoredLeft;
            [Range(0f, 100f)]
            public float eyebrowsBoredRight;

            /// <summary>
            /// These floats go to shader properties, not blend shapes. Angriness and tears are
            /// edited in 0–1; smirk is edited in -1 to 1, so it can be negative.
            /// </summary>
            [Header("Material Settings")]
            [Range(0f, 1f)]
            public float materialAngriness;
            [Range(0f, 1f)]
            public float materialTears;
            [Range(-1f, 1f)]
            public float materialSmirk;

            /// <summary>
            /// Instance shortcut that passes this object to the static apply method, so both entry
            /// points share one code path and one compatibility check.
            /// </summary>
            public void ApplyToSkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer)
            {
                ApplyExpressionSettingsToSkinnedMesh(this, skinnedMeshRenderer);
            }
            /// <summary>
            /// Writes every blend shape weight to the renderer, then the three material floats, in
            /// that order. A renderer with a compatible mesh but no material still gets its face
            /// shape; only the material part is skipped. Once the compatibility check passes,
            /// expressionSettings is dereferenced on each line, so it must be non-null.
            /// </summary>
            public static void ApplyExpressionSettingsToSkinnedMesh(Settings expressionSettings, SkinnedMeshRenderer skinnedMeshRenderer)
            {
                // A null renderer, a missing mesh, or a mesh with fewer than 29 blend shapes ends
                // the call with nothing written. Without this guard, the highest index, 28, would
                // be out of range on a smaller mesh.
                if (!IsSkinnedMeshCompatible(skinnedMeshRenderer))
                {
                    return;
                }

                // Each weight goes to its fixed index from the constants on the outer class. The
                // mesh's own blend shape names are never consulted, so a mesh whose shapes are
                // ordered differently receives these values on whatever shapes sit at those slots.
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowRightAngryIndex, expressionSettings.eyebrowRightAngry);
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowLeftAngryIndex, expressionSettings.eyebrowLeftAngry);
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowRightSadIndex, expressionSettings.eyebrowRightSad);
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowLeftSadIndex, expressionSettings.eyebrowLeftSad);
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowRightSurprisedIndex, expressionSettings.eyebrowRightSurprised);
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowLeftSurprisedIndex, expressionSettings.eyebrowLeftSurprised);
                skinnedMeshRenderer.SetBlendShapeWeight(blinkRightIndex, expressionSettings.blinkRight);
                skinnedMeshRenderer.SetBlendShapeWeight(blinkLeftIndex, expressionSettings.blinkLeft);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthSmileRightIndex, expressionSettings.mouthSmileRight);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthSmileLeftIndex, expressionSettings.mouthSmileLeft);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthSulkRightIndex, expressionSettings.mouthSulkRight);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthSulkLeftIndex, expressionSettings.mouthSulkLeft);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthSmileOpenIndex, expressionSettings.mouthSmileOpen);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthKissIndex, expressionSettings.mouthKiss);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthOpenIndex, expressionSettings.mouthOpen);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthAngryLeftIndex, expressionSettings.mouthAngryLeft);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthAngryRightIndex, expressionSettings.mouthAngryRight);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthTeethLeftIndex, expressionSettings.mouthTeethLeft);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthTeethRightIndex, expressionSettings.mouthTeethRight);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthOIndex, expressionSettings.mouthO);
                skinnedMeshRenderer.SetBlendShapeWeight(mouthBlowIndex, expressionSettings.mouthBlow);
                skinnedMeshRenderer.SetBlendShapeWeight(blinkHappyLeftIndex, expressionSettings.blinkHappyLeft);
                skinnedMeshRenderer.SetBlendShapeWeight(blinkHappyRightIndex, expressionSettings.blinkHappyRight);
                skinnedMeshRenderer.SetBlendShapeWeight(eyelidsDownLeftIndex, expressionSettings.eyelidsDownLeft);
                skinnedMeshRenderer.SetBlendShapeWeight(eyelidsDownRightIndex, expressionSettings.eyelidsDownRight);
                skinnedMeshRenderer.SetBlendShapeWeight(eyelidsUpLeftIndex, expressionSettings.eyelidsUpLeft);
                skinnedMeshRenderer.SetBlendShapeWeight(eyelidsUpRightIndex, expressionSettings.eyelidsUpRight);
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowsBoredLeftIndex, expressionSettings.eyebrowsBoredLeft);
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowsBoredRightIndex, expressionSettings.eyebrowsBoredRight);

                // In play mode, Renderer.material returns a per-renderer instance and creates one
                // on first access, so changes affect only this renderer. In edit mode,
                // sharedMaterial is used, so the floats are written into the material asset itself
                // and show on every renderer sharing it.
                Material faceMaterial = Application.isPlaying ? skinnedMeshRenderer.material : skinnedMeshRenderer.sharedMaterial;
                // Unity object truthiness treats a null or destroyed material as false. The early
                // return keeps the blend shapes already set and skips only the shader floats.
                if (!faceMaterial)
                {
                    return;
                }
                // Cached integer property IDs are used instead of the property names, so no string
                // lookup happens on each call.
                faceMaterial.SetFloat(materialAngrinessID, expressionSettings.materialAngriness);
                faceMaterial.SetFloat(materialTearsID, expressionSettings.materialTears);
                faceMaterial.SetFloat(materialSmirkID, expressionSettings.materialSmirk);
            }

            /// <summary>
            /// Uses the same write path as the apply method, but each value is Mathf.Lerp of the
            /// two settings at t rather than a stored value. No Settings object is allocated, so it
            /// can be called every frame while t advances. Both settings must be non-null once the
            /// renderer check passes.
            /// </summary>
            public static void BlendExpressionSettingsOnSkinnedMesh(Settings expressionSettingsFrom, Settings expressionSettingsTo, float t, SkinnedMeshRenderer skinnedMeshRenderer)
            {
                // Same gate as the apply path: an incompatible renderer leaves both the mesh and
                // the material unchanged.
                if (!IsSkinnedMeshCompatible(skinnedMeshRenderer))
                {
                    return;
                }

                // Mathf.Lerp clamps t to 0..1. With a from-weight of 20, a to-weight of 80 and t =
                // 0.25, this writes 20 + (80 − 20) × 0.25 = 35. A t of 1.5 is clamped to 1 and
                // writes 80; a negative t writes 20.
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowRightAngryIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowRightAngry, expressionSettingsTo.eyebrowRightAngry, t));
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowLeftAngryIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowLeftAngry, expressionSettingsTo.eyebrowLeftAngry, t));
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowRightSadIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowRightSad, expressionSettingsTo.eyebrowRightSad, t));
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowLeftSadIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowLeftSad, expressionSettingsTo.eyebrowLeftSad, t));
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowRightSurprisedIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowRightSurprised, expressionSettingsTo.eyebrowRightSurprised, t));
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowLeftSurprisedIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowLeftSurprised, expressionSettingsTo.eyebrowLeftSurprised, t));
                skinnedMeshRenderer.SetBlendShapeWeight(blinkRightIndex, Mathf.Lerp(expressionSettingsFrom.blinkRight, expressionSettingsTo.blinkRight, t));
                skinnedMeshRenderer.SetBlendShapeWeight(blinkLeftIndex, Mathf.Lerp(expressionSettingsFrom.blinkLeft, expressionSettingsTo.blinkLeft, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthSmileRightIndex, Mathf.Lerp(expressionSettingsFrom.mouthSmileRight, expressionSettingsTo.mouthSmileRight, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthSmileLeftIndex, Mathf.Lerp(expressionSettingsFrom.mouthSmileLeft, expressionSettingsTo.mouthSmileLeft, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthSulkRightIndex, Mathf.Lerp(expressionSettingsFrom.mouthSulkRight, expressionSettingsTo.mouthSulkRight, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthSulkLeftIndex, Mathf.Lerp(expressionSettingsFrom.mouthSulkLeft, expressionSettingsTo.mouthSulkLeft, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthSmileOpenIndex, Mathf.Lerp(expressionSettingsFrom.mouthSmileOpen, expressionSettingsTo.mouthSmileOpen, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthKissIndex, Mathf.Lerp(expressionSettingsFrom.mouthKiss, expressionSettingsTo.mouthKiss, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthOpenIndex, Mathf.Lerp(expressionSettingsFrom.mouthOpen, expressionSettingsTo.mouthOpen, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthAngryLeftIndex, Mathf.Lerp(expressionSettingsFrom.mouthAngryLeft, expressionSettingsTo.mouthAngryLeft, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthAngryRightIndex, Mathf.Lerp(expressionSettingsFrom.mouthAngryRight, expressionSettingsTo.mouthAngryRight, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthTeethLeftIndex, Mathf.Lerp(expressionSettingsFrom.mouthTeethLeft, expressionSettingsTo.mouthTeethLeft, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthTeethRightIndex, Mathf.Lerp(expressionSettingsFrom.mouthTeethRight, expressionSettingsTo.mouthTeethRight, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthOIndex, Mathf.Lerp(expressionSettingsFrom.mouthO, expressionSettingsTo.mouthO, t));
                skinnedMeshRenderer.SetBlendShapeWeight(mouthBlowIndex, Mathf.Lerp(expressionSettingsFrom.mouthBlow, expressionSettingsTo.mouthBlow, t));
                skinnedMeshRenderer.SetBlendShapeWeight(blinkHappyLeftIndex, Mathf.Lerp(expressionSettingsFrom.blinkHappyLeft, expressionSettingsTo.blinkHappyLeft, t));
                skinnedMeshRenderer.SetBlendShapeWeight(blinkHappyRightIndex, Mathf.Lerp(expressionSettingsFrom.blinkHappyRight, expressionSettingsTo.blinkHappyRight, t));
                skinnedMeshRenderer.SetBlendShapeWeight(eyelidsDownLeftIndex, Mathf.Lerp(expressionSettingsFrom.eyelidsDownLeft, expressionSettingsTo.eyelidsDownLeft, t));
                skinnedMeshRenderer.SetBlendShapeWeight(eyelidsDownRightIndex, Mathf.Lerp(expressionSettingsFrom.eyelidsDownRight, expressionSettingsTo.eyelidsDownRight, t));
                skinnedMeshRenderer.SetBlendShapeWeight(eyelidsUpLeftIndex, Mathf.Lerp(expressionSettingsFrom.eyelidsUpLeft, expressionSettingsTo.eyelidsUpLeft, t));
                skinnedMeshRenderer.SetBlendShapeWeight(eyelidsUpRightIndex, Mathf.Lerp(expressionSettingsFrom.eyelidsUpRight, expressionSettingsTo.eyelidsUpRight, t));
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowsBoredLeftIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowsBoredLeft, expressionSettingsTo.eyebrowsBoredLeft, t));
                skinnedMeshRenderer.SetBlendShapeWeight(eyebrowsBoredRightIndex, Mathf.Lerp(expressionSettingsFrom.eyebrowsBoredRight, expressionSettingsTo.eyebrowsBoredRight, t));

                // Same material choice as the apply method: the renderer's instance in play mode,
                // the shared asset in edit mode.
                Material faceMaterial = Application.isPlaying ? skinnedMeshRenderer.material : skinnedMeshRenderer.sharedMaterial;
                if (!faceMaterial)
                {
                    return;
                }
                // Smirk interpolates across its signed range too: from -1 to 1 at t = 0.5 gives 0.
                faceMaterial.SetFloat(materialAngrinessID, Mathf.Lerp(expressionSettingsFrom.materialAngriness, expressionSettingsTo.materialAngriness, t));
                faceMaterial.SetFloat(materialTearsID, Mathf.Lerp(expressionSettingsFrom.materialTears, expressionSettingsTo.materialTears, t));
                faceMaterial.SetFloat(materialSmirkID, Mathf.Lerp(expressionSettingsFrom.materialSmirk, expressionSettingsTo.materialSmirk, t));
            }

            /// <summary>
            /// A renderer counts as compatible when it is live, has a mesh assigned, and that mesh
            /// has at least 29 blend shapes. The index constants fill 0 through 28, each used once,
            /// so 29 is the smallest count at which every index is valid. Shape names and the
            /// material are not examined.
            /// </summary>
            public static bool IsSkinnedMeshCompatible(SkinnedMeshRenderer skinnedMeshRenderer)
            {
                // The && chain stops at the first false operand, so sharedMesh is never read on a
                // null renderer and blendShapeCount is never read on a missing mesh.
                return skinnedMeshRenderer && skinnedMeshRenderer.sharedMesh && skinnedMeshRenderer.sharedMesh.blendShapeCount >= 29;
            }

            /// <summary>
            /// Does the reverse of the apply method. It builds a new Settings from the renderer's
            /// current weights, read at the same fixed indices. The material floats come from the
            /// same material the apply path would write to. A missing material only logs an error
            /// and leaves the three material fields at 0. A shader lacking any one of the
            /// properties also gives 0 for that field.
            /// </summary>
            public static Settings GetSettingsFromSkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer)
            {
                // Returns null rather than an empty Settings, so an incompatible renderer cannot
                // be mistaken for a neutral expression with all weights at 0. Callers must check
                // for null before using the result.
                if (!IsSkinnedMeshCompatible(skinnedMeshRenderer))
                {
                    return null;
                }

                // Material fields start at 0 and stay 0 if the material read below is skipped.
                Settings newSettings = new Settings();
                newSettings.eyebrowRightAngry = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowRightAngryIndex);
                newSettings.eyebrowLeftAngry = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowLeftAngryIndex);
                newSettings.eyebrowRightSad = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowRightSadIndex);
                newSettings.eyebrowLeftSad = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowLeftSadIndex);
                newSettings.eyebrowRightSurprised = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowRightSurprisedIndex);
                newSettings.eyebrowLeftSurprised = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowLeftSurprisedIndex);
                newSettings.blinkRight = skinnedMeshRenderer.GetBlendShapeWeight(blinkRightIndex);
                newSettings.blinkLeft = skinnedMeshRenderer.GetBlendShapeWeight(blinkLeftIndex);
                newSettings.mouthSmileRight = skinnedMeshRenderer.GetBlendShapeWeight(mouthSmileRightIndex);
                newSettings.mouthSmileLeft = skinnedMeshRenderer.GetBlendShapeWeight(mouthSmileLeftIndex);
                // Here sulk left is read before sulk right, unlike the other methods. The order
                // has no effect, because each assignment targets its own field.
                newSettings.mouthSulkLeft = skinnedMeshRenderer.GetBlendShapeWeight(mouthSulkLeftIndex);
                newSettings.mouthSulkRight = skinnedMeshRenderer.GetBlendShapeWeight(mouthSulkRightIndex);
                newSettings.mouthSmileOpen = skinnedMeshRenderer.GetBlendShapeWeight(mouthSmileOpenIndex);
                newSettings.mouthKiss = skinnedMeshRenderer.GetBlendShapeWeight(mouthKissIndex);
                newSettings.mouthOpen = skinnedMeshRenderer.GetBlendShapeWeight(mouthOpenIndex);
                newSettings.mouthAngryLeft = skinnedMeshRenderer.GetBlendShapeWeight(mouthAngryLeftIndex);
                newSettings.mouthAngryRight = skinnedMeshRenderer.GetBlendShapeWeight(mouthAngryRightIndex);
                newSettings.mouthTeethLeft = skinnedMeshRenderer.GetBlendShapeWeight(mouthTeethLeftIndex);
                newSettings.mouthTeethRight = skinnedMeshRenderer.GetBlendShapeWeight(mouthTeethRightIndex);
                newSettings.mouthO = skinnedMeshRenderer.GetBlendShapeWeight(mouthOIndex);
                newSettings.mouthBlow = skinnedMeshRenderer.GetBlendShapeWeight(mouthBlowIndex);
                newSettings.blinkHappyLeft = skinnedMeshRenderer.GetBlendShapeWeight(blinkHappyLeftIndex);
                newSettings.blinkHappyRight = skinnedMeshRenderer.GetBlendShapeWeight(blinkHappyRightIndex);
                newSettings.eyelidsDownLeft = skinnedMeshRenderer.GetBlendShapeWeight(eyelidsDownLeftIndex);
                newSettings.eyelidsDownRight = skinnedMeshRenderer.GetBlendShapeWeight(eyelidsDownRightIndex);
                newSettings.eyelidsUpLeft = skinnedMeshRenderer.GetBlendShapeWeight(eyelidsUpLeftIndex);
                newSettings.eyelidsUpRight = skinnedMeshRenderer.GetBlendShapeWeight(eyelidsUpRightIndex);
                newSettings.eyebrowsBoredLeft = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowsBoredLeftIndex);
                newSettings.eyebrowsBoredRight = skinnedMeshRenderer.GetBlendShapeWeight(eyebrowsBoredRightIndex);

                // In play mode this also creates the renderer's material instance if it has none
                // yet. Merely reading settings can therefore change which material the renderer
                // uses.
                Material faceMaterial = Application.isPlaying ? skinnedMeshRenderer.material : skinnedMeshRenderer.sharedMaterial;
                if (!faceMaterial)
                {
                    // Logs the error and continues: the blend shape values already read are still
                    // returned, with the material fields left at 0.
                    Debug.LogError("No sharedMaterial for " + skinnedMeshRenderer.name);
                }
                else
                {
                    // Each read goes through the helper, which checks HasProperty before calling
                    // GetFloat, so a shader without one of these properties gives 0 for it.
                    newSettings.materialAngriness = SafeGetMaterialFloat(faceMaterial, materialAngrinessID);
                    newSettings.materialTears = SafeGetMaterialFloat(faceMaterial, materialTearsID);
                    newSettings.materialSmirk = SafeGetMaterialFloat(faceMaterial, materialSmirkID);
                }

                return newSettings;
            }

            /// <summary>
            /// Reads a float by property ID and returns 0 when the material's shader does not
            /// declare that property. For example, a material whose shader has no _Tears gives
            /// materialTears = 0. The material must be non-null; each call here comes after the
            /// caller's null check.
            /// </summary>
            private static float SafeGetMaterialFloat(Material material, int id)
            {
                if (!material.HasProperty(id))
                {
                    return 0;
                }

                return material.GetFloat(id);
            }

            /// <summary>
            /// Returns a new Settings in which each of the 32 fields is Mathf.Lerp of the two
            /// inputs at t; no mesh or material is touched. Because t is clamped, t = 0 copies the
            /// from values and t = 1 copies the to values. At t = 0.5, mouthOpen values of 0 and
            /// 100 give 50. Neither input is checked, so both must be non-null. Applying the result
            /// gives the same renderer state as the blend method called with the same arguments.
            /// </summary>
            public static Settings Lerp(Settings expressionSettingsFrom, Settings expressionSettingsTo, float t)
            {
                // Starts from a fresh object, so neither input is modified and the result can be
                // stored or applied later.
                Settings newSettings = new Settings();

                newSettings.eyebrowRightAngry = Mathf.Lerp(expressionSettingsFrom.eyebrowRightAngry, expressionSettingsTo.eyebrowRightAngry, t);
                newSettings.eyebrowLeftAngry = Mathf.Lerp(expressionSettingsFrom.eyebrowLeftAngry, expressionSettingsTo.eyebrowLeftAngry, t);
                newSettings.eyebrowRightSad = Mathf.Lerp(expressionSettingsFrom.eyebrowRightSad, expressionSettingsTo.eyebrowRightSad, t);
                newSettings.eyebrowLeftSad = Mathf.Lerp(expressionSettingsFrom.eyebrowLeftSad, expressionSettingsTo.eyebrowLeftSad, t);
                newSettings.eyebrowRightSurprised = Mathf.Lerp(expressionSettingsFrom.eyebrowRightSurprised, expressionSettingsTo.eyebrowRightSurprised, t);
                newSettings.eyebrowLeftSurprised = Mathf.Lerp(expressionSettingsFrom.eyebrowLeftSurprised, expressionSettingsTo.eyebrowLeftSurprised, t);
                newSettings.blinkRight = Mathf.Lerp(expressionSettingsFrom.blinkRight, expressionSettingsTo.blinkRight, t);
                newSettings.blinkLeft = Mathf.Lerp(expressionSettingsFrom.blinkLeft, expressionSettingsTo.blinkLeft, t);
                newSettings.mouthSmileRight = Mathf.Lerp(expressionSettingsFrom.mouthSmileRight, expressionSettingsTo.mouthSmileRight, t);
                newSettings.mouthSmileLeft = Mathf.Lerp(expressionSettingsFrom.mouthSmileLeft, expressionSettingsTo.mouthSmileLeft, t);
                newSettings.mouthSulkRight = Mathf.Lerp(expressionSettingsFrom.mouthSulkRight, expressionSettingsTo.mouthSulkRight, t);
                newSettings.mouthSulkLeft = Mathf.Lerp(expressionSettingsFrom.mouthSulkLeft, expressionSettingsTo.mouthSulkLeft, t);
                newSettings.mouthSmileOpen = Mathf.Lerp(expressionSettingsFrom.mouthSmileOpen, expressionSettingsTo.mouthSmileOpen, t);
                newSettings.mouthKiss = Mathf.Lerp(expressionSettingsFrom.mouthKiss, expressionSettingsTo.mouthKiss, t);
                newSettings.mouthOpen = Mathf.Lerp(expressionSettingsFrom.mouthOpen, expressionSettingsTo.mouthOpen, t);
                newSettings.mouthAngryLeft = Mathf.Lerp(expressionSettingsFrom.mouthAngryLeft, expressionSettingsTo.mouthAngryLeft, t);
                newSettings.mouthAngryRight = Mathf.Lerp(expressionSettingsFrom.mouthAngryRight, expressionSettingsTo.mouthAngryRight, t);
                newSettings.mouthTeethLeft = Mathf.Lerp(expressionSettingsFrom.mouthTeethLeft, expressionSettingsTo.mouthTeethLeft, t);
                newSettings.mouthTeethRight = Mathf.Lerp(expressionSettingsFrom.mouthTeethRight, expressionSettingsTo.mouthTeethRight, t);
                newSettings.mouthO = Mathf.Lerp(expressionSettingsFrom.mouthO, expressionSettingsTo.mouthO, t);
                newSettings.mouthBlow = Mathf.Lerp(expressionSettingsFrom.mouthBlow, expressionSettingsTo.mouthBlow, t);
                newSettings.blinkHappyLeft = Mathf.Lerp(expressionSettingsFrom.blinkHappyLeft, expressionSettingsTo.blinkHappyLeft, t);
                newSettings.blinkHappyRight = Mathf.Lerp(expressionSettingsFrom.blinkHappyRight, expressionSettingsTo.blinkHappyRight, t);
                newSettings.eyelidsDownLeft = Mathf.Lerp(expressionSettingsFrom.eyelidsDownLeft, expressionSettingsTo.eyelidsDownLeft, t);
                newSettings.eyelidsDownRight = Mathf.Lerp(expressionSettingsFrom.eyelidsDownRight, expressionSettingsTo.eyelidsDownRight, t);
                newSettings.eyelidsUpLeft = Mathf.Lerp(expressionSettingsFrom.eyelidsUpLeft, expressionSettingsTo.eyelidsUpLeft, t);
                newSettings.eyelidsUpRight = Mathf.Lerp(expressionSettingsFrom.eyelidsUpRight, expressionSettingsTo.eyelidsUpRight, t);
                newSettings.eyebrowsBoredLeft = Mathf.Lerp(expressionSettingsFrom.eyebrowsBoredLeft, expressionSettingsTo.eyebrowsBoredLeft, t);
                newSettings.eyebrowsBoredRight = Mathf.Lerp(expressionSettingsFrom.eyebrowsBoredRight, expressionSettingsTo.eyebrowsBoredRight, t);
                // Material floats are interpolated together with the blend shapes. Smirk can pass
                // through 0 when moving between a negative and a positive value.
                newSettings.materialAngriness = Mathf.Lerp(expressionSettingsFrom.materialAngriness, expressionSettingsTo.materialAngriness, t);
                newSettings.materialTears = Mathf.Lerp(expressionSettingsFrom.materialTears, expressionSettingsTo.materialTears, t);
                newSettings.materialSmirk = Mathf.Lerp(expressionSettingsFrom.materialSmirk, expressionSettingsTo.materialSmirk, t);

                return newSettings;
            }

            /// <summary>
            /// Produces a multi-line dump: a header line, then one "name: value" line per field.
            /// Floats are formatted with the current culture through string concatenation, so the
            /// decimal separator can differ between machines.
            /// </summary>
            public override string ToString()
            {
                StringBuilder stringBuilder = new StringBuilder("FacialExpression.Settings");

                stringBuilder.Append("\neyebrowRightAngry: " + eyebrowRightAngry);
                stringBuilder.Append("\neyebrowLeftAngry: " + eyebrowLeftAngry);
                stringBuilder.Append("\neyebrowRightSad: " + eyebrowRightSad);
                stringBuilder.Append("\neyebrowLeftSad: " + eyebrowLeftSad);
                stringBuilder.Append("\neyebrowRightSurprised: " + eyebrowRightSurprised);
                stringBuilder.Append("\neyebrowLeftSurprised: " + eyebrowLeftSurprised);
                stringBuilder.Append("\nblinkRight: " + blinkRight);
                stringBuilder.Append("\nblinkLeft: " + blinkLeft);
                stringBuilder.Append("\nmouthSmileRight: " + mouthSmileRight);
                stringBuilder.Append("\nmouthSmileLeft: " + mouthSmileLeft);
                stringBuilder.Append("\nmouthSulkRight: " + mouthSulkRight);
                stringBuilder.Append("\nmouthSulkLeft: " + mouthSulkLeft);
                stringBuilder.Append("\nmouthSmileOpen: " + mouthSmileOpen);
                stringBuilder.Append("\nmouthKiss: " + mouthKiss);
                stringBuilder.Append("\nmouthOpen: " + mouthOpen);
                stringBuilder.Append("\nmouthAngryLeft: " + mouthAngryLeft);
                stringBuilder.Append("\nmouthAngryRight: " + mouthAngryRight);
                stringBuilder.Append("\nmouthTeethLeft: " + mouthTeethLeft);
                stringBuilder.Append("\nmouthTeethRight: " + mouthTeethRight);
                stringBuilder.Append("\nmouthO: " + mouthO);
                stringBuilder.Append("\nmouthBlow: " + mouthBlow);
                stringBuilder.Append("\nblinkHappyLeft: " + blinkHappyLeft);
                stringBuilder.Append("\nblinkHappyRight: " + blinkHappyRight);
                stringBuilder.Append("\neyelidsDownLeft: " + eyelidsDownLeft);
                stringBuilder.Append("\neyelidsDownRight: " + eyelidsDownRight);
                stringBuilder.Append("\neyelidsUpLeft: " + eyelidsUpLeft);
                stringBuilder.Append("\neyelidsUpRight: " + eyelidsUpRight);
                stringBuilder.Append("\neyebrowsBoredLeft: " + eyebrowsBoredLeft);
                stringBuilder.Append("\neyebrowsBoredRight: " + eyebrowsBoredRight);
                // This extra newline leaves an empty line between the blend shape block and the
                // material block, as in "eyebrowsBoredRight: 0\n\nmaterialAngriness: 0".
                stringBuilder.Append("\n");
                stringBuilder.Append("\nmaterialAngriness: " + materialAngriness);
                stringBuilder.Append("\nmaterialTears: " + materialTears);
                stringBuilder.Append("\nmaterialSmirk: " + materialSmirk);

                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Blend shape slot for each Settings field, addressed by position on the mesh rather than
        /// by name. The 29 values are distinct and fill 0 through 28, which the blendShapeCount
        /// &gt;= 29 check relies on. If two fields shared a slot, the later write would overwrite
        /// the earlier one. As C# consts, these values are copied into any referencing assembly at
        /// compile time.
        /// </summary>
        public const int eyebrowRightAngryIndex = 26;
        public const int eyebrowLeftAngryIndex = 25;
        public const int eyebrowRightSadIndex = 22;
        public const int eyebrowLeftSadIndex = 21;
        public const int eyebrowRightSurprisedIndex = 24;
        public const int eyebrowLeftSurprisedIndex = 23;
        public const int blinkRightIndex = 14;
        public const int blinkLeftIndex = 13;
        public const int mouthSmileRightIndex = 1;
        public const int mouthSmileLeftIndex = 0;
        public const int mouthSulkRightIndex = 3;
        public const int mouthSulkLeftIndex = 2;
        public const int mouthSmileOpenIndex = 9;
        public const int mouthKissIndex = 11;
        public const int mouthOpenIndex = 8;
        public const int mouthAngryLeftIndex = 4;
        public const int mouthAngryRightIndex = 5;
        public const int mouthTeethLeftIndex = 6;
        public const int mouthTeethRightIndex = 7;
        public const int mouthOIndex = 10;
        public const int mouthBlowIndex = 12;
        public const int blinkHappyLeftIndex = 15;
        public const int blinkHappyRightIndex = 16;
        public const int eyelidsDownLeftIndex = 17;
        public const int eyelidsDownRightIndex = 18;
        public const int eyelidsUpLeftIndex = 19;
        public const int eyelidsUpRightIndex = 20;
        public const int eyebrowsBoredLeftIndex = 27;
        public const int eyebrowsBoredRightIndex = 28;

        /// <summary>
        /// The preset stored by this asset. Every property and forwarding method below reads
        /// through it, so setting it to null makes those reads throw.
        /// </summary>
        [Header("Settings")]
        public Settings settings;

        /// <summary>
        /// Read-only views of the stored preset. Each reads settings on every access with nothing
        /// cached, so changes to the Settings object show up here at once.
        /// </summary>
        public float eyebrowRightAngry => settings.eyebrowRightAngry;
        public float eyebrowLeftAngry => settings.eyebrowLeftAngry;
        public float eyebrowRightSad => settings.eyebrowRightSad;
        public float eyebrowLeftSad => settings.eyebrowLeftSad;
        public float eyebrowRightSurprised => settings.eyebrowRightSurprised;
        public float eyebrowLeftSurprised => settings.eyebrowLeftSurprised;
        public float blinkRight => settings.blinkRight;
        public float blinkLeft => settings.blinkLeft;
        public float mouthSmileRight => settings.mouthSmileRight;
        public float mouthSmileLeft => settings.mouthSmileLeft;
        public float mouthSulkRight => settings.mouthSulkRight;
        public float mouthSulkLeft => settings.mouthSulkLeft;
        public float mouthSmileOpen => settings.mouthSmileOpen;
        public float mouthKiss => settings.mouthKiss;
        public float mouthOpen => settings.mouthOpen;
        public float mouthAngryLeft => settings.mouthAngryLeft;
        public float mouthAngryRight => settings.mouthAngryRight;
        public float mouthTeethLeft => settings.mouthTeethLeft;
        public float mouthTeethRight => settings.mouthTeethRight;
        public float mouthO => settings.mouthO;
        public float mouthBlow => settings.mouthBlow;
        public float blinkHappyLeft => settings.blinkHappyLeft;
        public float blinkHappyRight => settings.blinkHappyRight;
        public float eyelidsDownLeft => settings.eyelidsDownLeft;
        public float eyelidsDownRight => settings.eyelidsDownRight;
        public float eyelidsUpLeft => settings.eyelidsUpLeft;
        public float eyelidsUpRight => settings.eyelidsUpRight;
        public float eyebrowsBoredLeft => settings.eyebrowsBoredLeft;
        public float eyebrowsBoredRight => settings.eyebrowsBoredRight;
        public float materialAngriness => settings.materialAngriness;
        public float materialTears => settings.materialTears;
        public float materialSmirk => settings.materialSmirk;

        /// <summary>
        /// Shader property IDs, resolved once when the class is first used and shared by every
        /// material read and write above. Because these are public static fields, assigning a
        /// different ID would redirect all of those reads and writes together.
        /// </summary>
        public static int materialAngrinessID = Shader.PropertyToID("_Angriness");
        public static int materialTearsID = Shader.PropertyToID("_Tears");
        public static int materialSmirkID = Shader.PropertyToID("_Smirk");

        /// <summary>
        /// Instance shortcut that passes this asset to the static apply method.
        /// </summary>
        public void ApplyToSkinnedMesh(SkinnedMeshRenderer skinnedMeshRenderer)
        {
            ApplyExpressionToSkinnedMesh(this, skinnedMeshRenderer);
        }
        /// <summary>
        /// Ignores a null or destroyed asset, then sends its settings through the Settings apply
        /// path, which does its own renderer check. The settings field is passed on without a null
        /// check here.
        /// </summary>
        public static void ApplyExpressionToSkinnedMesh(FacialExpression facialExpression, SkinnedMeshRenderer skinnedMeshRenderer)
        {
            if (!facialExpression)
            {
                return;
            }

            Settings.ApplyExpressionSettingsToSkinnedMesh(facialExpression.settings, skinnedMeshRenderer);
        }

        /// <summary>
        /// Blends two preset assets onto one renderer at t and does nothing unless both assets are
        /// live. The interpolation and the compatibility check happen in
        /// Settings.BlendExpressionSettingsOnSkinnedMesh. Calling this each frame with t rising
        /// from 0 to 1 moves the face from the first preset to the second; t outside that range is
        /// clamped.
        /// </summary>
        public static void BlendExpressionsOnSkinnedMesh(FacialExpression facialExpressionFrom, FacialExpression facialExpressionTo, float t, SkinnedMeshRenderer skinnedMeshRenderer)
        {
            // If either asset is missing there is nothing to interpolate between. The renderer
            // then keeps whatever it showed before, rather than snapping to the remaining preset.
            if (!facialExpressionFrom || !facialExpressionTo)
            {
                return;
            }

            Settings.BlendExpressionSettingsOnSkinnedMesh(facialExpressionFrom.settings, facialExpressionTo.settings, t, skinnedMeshRenderer);
        }
    }
}
