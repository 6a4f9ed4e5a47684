/*
 * Assembles a character from asset arrays of bodies, haircuts, head groups, voices and color sets.
 * A BuildParameters value carries the index choices plus the object and renderers found while
 * building. Build either instantiates the base prefab, optionally stepping every index at random,
 * or reuses the object already stored in the parameters. SetupCharacter then runs the body, hair,
 * head and voice steps in that order. Each step swaps meshes and applies textures and hair or skin
 * colors through a MaterialPropertyBlock. The head step also replaces the head group, places a
 * balloon anchor and shifts the eye UVs to a cell of the eye grid.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;
using ELRENOR;
using ELRENOR.Core;

namespace ALSATO
{
	public class CharacterBuilder : ScriptableObject
	{
		/// <summary>
		/// Chooses one entry of a top-level array (main) and one entry of that entry's nested array
		/// (sub); for example 2.1 means the third body and that body's second texture set.
		/// </summary>
		[Serializable]
		public class Indices
		{
			public int main;
			public int sub;

			public override string ToString() => $"{main}.{sub}";
		}

		/// <summary>
		/// Holds the inputs for one build (indices, voice, eye, flags) and the object, Character
		/// and renderers that the build steps fill in and pass along by ref.
		/// </summary>
		[Serializable]
		public struct BuildParameters 
		{
			public Indices bodyIndices, hairIndices, colorIndices, headIndices;
			public int voiceIndex;
			public int eyeIndex;
			public bool isRebuild;
			public bool addMaterialController;
			[HideInInspector] public bool keepOldHead;
			[HideInInspector] public GameObject gameObject;
			[HideInInspector] public Character character;

			/// <summary>
			/// Tag appended to the character's name, for example hair 1.0, head 2.3, body 0.1,
			/// colors 1.2, eye 5 and voice 3 give "h1.0H2.3B0.1C1.2E5V3".
			/// </summary>
			public string AllIndices => $"h{hairIndices}H{headIndices}B{bodyIndices}C{colorIndices}E{eyeIndex}V{voiceIndex}";

			[HideInInspector] public HairAndSkinColor hairAndSkin;
			[HideInInspector] public SkinnedMeshRenderer bodyRenderer;
			[HideInInspector] public SkinnedMeshRenderer hairRenderer;
			[HideInInspector] public SkinnedMeshRenderer headRenderer;

			/// <summary>
			/// Turns a null Indices into a new one at 0.0, so parameters that never had an entry
			/// can still be indexed.
			/// </summary>
			private void CreateIndicesIfNeeded(ref Indices i) 
			{
				i = i ?? new Indices();
			}

			/// <summary>
			/// Must run before the build steps, which read character and dereference the indices;
			/// it also turns the character 180 degrees about Y.
			/// </summary>
			public void SetGameObject(GameObject go)
			{
				CreateIndicesIfNeeded(ref bodyIndices);
				CreateIndicesIfNeeded(ref hairIndices);
				CreateIndicesIfNeeded(ref colorIndices);
				CreateIndicesIfNeeded(ref headIndices);
				
				gameObject = go;

				character = go.GetComponent<Character>();
				character.transform.localEulerAngles = new Vector3(0, 180, 0);
			}

			/// <summary>
			/// Steps main first, then steps sub within the nested array of the newly chosen main
			/// entry; the old sub is the starting point, and the modulo in NewIndex brings it back
			/// in range when the new nested array is shorter.
			/// </summary>
			private void GetRandomIndices<T, U>(ref Indices indices, T[] mainArray, Func<T, U[]> subArray) 
			{
				var main = NewIndex(ref indices.main, mainArray);
				NewIndex(ref indices.sub, subArray(main));
			}

			
			/// <summary>
			/// Moves index forward by a random step from 1 up to, but not including, half the
			/// length, wrapping with modulo; with 10 entries, index 8 and step 3 give 11 % 10 = 1,
			/// and with 4 entries the step is always 1.
			/// </summary>
			static T NewIndex<T>(ref int index, T[] array) 
			{
				index = (index + Random.Range(1, array.Length / 2)) % array.Length;
				return array[index];
			}

			/// <summary>
			/// Advances every index from its current value rather than drawing fresh ones, so
			/// repeated calls on the same parameters walk through the arrays.
			/// </summary>
			public void Randomize(CharacterBuilder characterBuilder) 
			{
				GetRandomIndices(ref bodyIndices, characterBuilder.bodies, b => b.textureSets);
				GetRandomIndices(ref hairIndices, characterBuilder.hairCuts, h => h.textureSets);
				GetRandomIndices(ref colorIndices, characterBuilder.colors, c => c.colors);
				GetRandomIndices(ref headIndices, characterBuilder.heads, h => h.textureSets);
				NewIndex(ref voiceIndex, characterBuilder.voices);
				// The eye index only accumulates here; BuildEyes later reduces it to an entry of
				// includeEyes.
				eyeIndex += Random.Range(0, characterBuilder.eyeColumnCount * characterBuilder.eyeRowCount);
			}
		}

		#region Used to swap eyes
		/// <summary>
		/// Size of the eye grid in UV space: a cell number maps to column cell % eyeColumnCount and
		/// row cell / eyeColumnCount, each scaled by the cell size.
		/// </summary>
		[SerializeField] int eyeColumnCount = 4;
		[SerializeField] int eyeRowCount = 4;
		#endregion

		public CharacterAssemblage_Body[] bodies;
		public CharacterAssemblage_SkinnedMesh[] hairCuts;
		public CharacterAssemblage_HeadGroup[] heads;
		public CharacterVoicePack[] voices;
		public CharacterColorsSet[] colors;

		[Space]
		[SerializeField] GameObject basePrefab;
		[SerializeField] Material headMaterial;
		[SerializeField] Material eyesMaterial;
		[SerializeField] bool generateBaldCharacters;

		/// <summary>
		/// Grid cells the eye index can land on; OnValidate fills it with 0 to columns*rows-1.
		/// </summary>
		[SerializeField, HideInInspector] int[] includeEyes;
		[HideInInspector] public BuildParameters buildParameters;

		/// <summary>
		/// Shader property IDs are resolved once per instance, so the property blocks can be set by
		/// integer.
		/// </summary>
		readonly int mainTextureID = Shader.PropertyToID("_MainTex");
		readonly int maskTextureID = Shader.PropertyToID("_ColorMask");
		readonly int hairColorID = Shader.PropertyToID("_HairColor");
		readonly int skinColorID = Shader.PropertyToID("_SkinColor");
		readonly int eyeUOffset = Shader.PropertyToID("_UOffset");
		readonly int eyeVOffset = Shader.PropertyToID("_VOffset");

		/// <summary>
		/// The eye list is built only while it is null, so a later change to the grid size leaves
		/// it as it is; a 4 by 4 grid gives cells 0 through 15.
		/// </summary>
		void OnValidate()
		{
			// If we haven't initized this char builder yet
			int eyeCount = eyeColumnCount * eyeRowCount;
			if (includeEyes == null)
			{
				includeEyes = new int[eyeCount];
				for (int i = 0; i < eyeCount; i++)
				{
					includeEyes[i] = i;
				}
			}
		}

		/// <summary>
		/// With randomize false and a stored gameObject, the existing object is rebuilt in place
		/// and position is ignored. Otherwise a new prefab instance is created at position, even if
		/// one was stored, and the indices are stepped when randomize is true. The body type name
		/// set by BuildBody then gets "_" and the index tag appended.
		/// </summary>
		public Character Build(ref BuildParameters customBuild, Vector3 position, bool randomize = false) 
		{
			// Is the go null or is randomize true?
			customBuild.isRebuild = customBuild.gameObject && !randomize;
			if (randomize || !customBuild.isRebuild)
			{
				// SetGameObject has to come before Randomize and SetupCharacter because it
				// replaces the null Indices that both dereference.
				customBuild.SetGameObject(Instantiate(basePrefab, position, Quaternion.identity));
				if (randomize)
					customBuild.Randomize(this);
			}

			SetupCharacter(ref customBuild);

			// Rename the character
			customBuild.character.name += $"_{customBuild.AllIndices}";

			return customBuild.character;
		}

		/// <summary>
		/// Works on the builder's own buildParameters field, so the stored object and indices carry
		/// over after the first call: randomize true steps from the last indices into a fresh
		/// instance, and randomize false rebuilds the last instance.
		/// </summary>
		public Character Build(Vector3 position, bool randomize = true, bool addMaterialController = true) 
		{
			
			buildParameters.addMaterialController = addMaterialController;
			return Build(ref buildParameters, position, randomize);
		}

		/// <summary>
		/// hairAndSkin is set first because the body, hair and head steps read its colors, and
		/// BuildBody must come before BuildHead, which reads bodyRenderer.
		/// </summary>
		void SetupCharacter(ref BuildParameters parameters) {
			parameters.hairAndSkin = colors[parameters.colorIndices.main].colors[parameters.colorIndices.sub];

			// Body building
			BuildBody(ref parameters);
			BuildHair(ref parameters);
			BuildHead(ref parameters); // Needs the build parameters!
			BuildVoice(ref parameters);
		}

		void BuildVoice(ref BuildParameters parameters) 
		{
			parameters.character.voicePack = voices[parameters.voiceIndex];
		}

		/// <summary>
		/// Reuses the old head when keepOldHead is set, which needs an existing HeadGroup;
		/// otherwise it instantiates the prefab under "Meshes", copies the old group into it and
		/// removes the old one.
		/// </summary>
		void BuildHead(ref BuildParameters parameters) 
		{
			var headGroup = heads[parameters.headIndices.main];
			
			var transform = parameters.character.transform.FindRecursive("Meshes");

			// Find old head
			var oldHead = transform.GetComponent<HeadGroup>();
			// The old head is found before the new one is created, so the search cannot return the
			// new group; the flag records whether the group sat on Meshes itself.
			bool wasComponentPresent = oldHead;

			if(!oldHead)
				oldHead = transform.GetComponentInChildren<HeadGroup>();
			
			// Create new head ?
			var newHead = parameters.keepOldHead ? oldHead.gameObject : GameObject.Instantiate(headGroup.headGroup, transform, false);
			newHead.transform.Reset();
			newHead.name = "HeadGroup";
			var newHeadGroup = newHead.EnsureExists<HeadGroup>();
			
			// Copied from old if possible
			if (oldHead && !parameters.keepOldHead)
			{
				newHeadGroup.CopyFrom(oldHead);
				// Actually destroy the component instead of the entire game object, otherwise it's just going to delete the whole new head group
				// as they are nested
				if (wasComponentPresent)
					GameObject.DestroyImmediate(oldHead);
				else GameObject.DestroyImmediate(oldHead.gameObject);
			}

			newHeadGroup.head = newHead.transform.FindRecursive("Head");
			// Includes inactive children, so a disabled head mesh is still found; the same
			// renderer is also stored on the Character.
			parameters.headRenderer = parameters.character.headSkinnedMeshRenderer = newHead.GetComponentInChildren<SkinnedMeshRenderer>(true);
			parameters.headRenderer.sharedMaterial =  headMaterial;

			// Save the materials
			newHeadGroup.headMaterial = parameters.headRenderer.sharedMaterial;
			// Stores the body's shared material, taken from the renderer that BuildBody found,
			// next to the head material.
			newHeadGroup.bodyMaterial = parameters.bodyRenderer.sharedMaterial;

			SetMaterialProperties(
				parameters,
				parameters.headRenderer,
				headGroup.textureSets[parameters.headIndices.sub],
				parameters.hairAndSkin.skin.color,
				parameters.hairAndSkin.hair.color
			);

			// A head prefab without a BalloonAnchor gets one 0.75 units above the head's local
			// origin.
			var balloonAnchor = newHead.transform.FindRecursive("BalloonAnchor");

			if (!balloonAnchor) {
				balloonAnchor = new GameObject("BalloonAnchor").transform;
				balloonAnchor.SetParent(newHead.transform);
				balloonAnchor.Reset();
				balloonAnchor.localPosition = new Vector3(0, 0.75f, 0);
			}

			// Eyes
			BuildEyes(newHead, ref parameters);

			parameters.character.balloonAnchor = balloonAnchor;
		}

		/// <summary>
		/// Picks a grid cell from includeEyes and turns it into a UV offset. It corrects that
		/// offset by the cell that a sample vertex of the first eye mesh already lies in, then
		/// gives every MeshRenderer under the head eyesMaterial and the same block and enables it.
		/// </summary>
		void BuildEyes(GameObject head, ref BuildParameters parameters) {
			var eyePackIndex = includeEyes.Modulo(parameters.eyeIndex);
			GetUVsForEyeIndex(eyePackIndex, out float uOffset, out float vOffset);
			// We need to get the uv offset introduced

			// Get the renderers
			var renderers = head.GetComponentsInChildren<MeshRenderer>();
			foreach (var renderer in renderers)
			{
				var mesh = renderer.GetComponent<MeshFilter>();
				if (mesh)
				{
					// Only the first renderer with a MeshFilter is sampled, and its mesh needs
					// more vertices than this fixed index.
					var base0Uv = mesh.sharedMesh.uv[0x50]; // We could hardcode, but hey maybe they'll change the mesh.. Who knows
					// Reduces the sample UV into the first cell, so diff is minus the origin of
					// the cell that the vertex lies in: with 0.25 cells, UV (0.3, 0.6) gives
					// (0.05, 0.1) and diff (-0.25, -0.5), and offsets 0.5 and 0.25 become 0.75 and
					// 0.75.
					var base1Uv = new Vector2(base0Uv.x % (1f / eyeColumnCount), base0Uv.y % (1f / eyeRowCount));
					var diff = base1Uv - base0Uv;
					uOffset -= diff.x;
					vOffset -= diff.y;
					break;
				}
			}

			var propertyBlock = new MaterialPropertyBlock();

			propertyBlock.SetFloat(eyeUOffset, uOffset);
			propertyBlock.SetFloat(eyeVOffset, vOffset);

			foreach (var renderer in renderers)
			{
				renderer.enabled = true;
				renderer.sharedMaterial = eyesMaterial;
				renderer.SetPropertyBlock(propertyBlock);
			}
		}

		/// <summary>
		/// Row-major numbering: cell 6 in a 4-column grid is column 2, row 1.
		/// </summary>
		void GetUVsForEyeIndex(int eyeIndex, out int u, out int v)
		{
			u = eyeIndex % eyeColumnCount;
			v = eyeIndex / (eyeColumnCount);
		}

		/// <summary>
		/// Scales column and row by the cell size; cell 6 in a 4 by 4 grid gives u 2/4 = 0.5 and v
		/// 1/4 = 0.25.
		/// </summary>
		void GetUVsForEyeIndex(int eyeIndex, out float u, out float v)
		{
			GetUVsForEyeIndex(eyeIndex, out int intU, out int intV);
			u = (float)intU/eyeColumnCount;
			v = (float)intV/eyeRowCount;
		}

		/// <summary>
		/// Builds a fresh block for each renderer, and a null texture set, texture, mask or color
		/// leaves that property unset, so the material's own value shows. When requested, the
		/// material controller receives the block before the block is applied to the renderer.
		/// </summary>
		void SetMaterialProperties(BuildParameters buildParameters, SkinnedMeshRenderer renderer, CharacterAssemblage.TexturesSet? texturesSet, Color? skinColor, Color? hairColor) {
			MaterialPropertyBlock materialBlock = new MaterialPropertyBlock();

			if (texturesSet?.texture)
				materialBlock.SetTexture(mainTextureID, texturesSet.Value.texture);
			if (texturesSet?.colorMask)
				materialBlock.SetTexture(maskTextureID, texturesSet.Value.colorMask);

			if (skinColor != null)
				materialBlock.SetColor(skinColorID, skinColor.Value);
			if (hairColor != null)
				materialBlock.SetColor(hairColorID, hairColor.Value);
			
			// Init component
			if (buildParameters.addMaterialController)
			{
				var materialController = renderer.gameObject.EnsureExists<CustomerMaterialController>();
				materialController.InitPropertyBlock(materialBlock);
			}

			renderer.SetPropertyBlock(materialBlock);
		}

		/// <summary>
		/// Swaps the mesh of the first SkinnedMeshRenderer under "Hair" and tints it with the hair
		/// color only; with generateBaldCharacters the renderer ends up disabled even though its
		/// mesh and properties are still set.
		/// </summary>
		void BuildHair(ref BuildParameters parameters) {
			var hairCut = hairCuts[parameters.hairIndices.main];

			var hair = parameters.character.transform.FindRecursive("Hair");

			// Set hair mesh
			parameters.hairRenderer = hair.GetComponentInChildren<SkinnedMeshRenderer>();
			parameters.hairRenderer.sharedMesh = hairCut.mesh;

			SetMaterialProperties(
				parameters,
				parameters.hairRenderer,
				hairCut.textureSets[parameters.hairIndices.sub],
				null,
				parameters.hairAndSkin.hair.color
			);

			// Disable for baldness checking
			parameters.hairRenderer.enabled = !generateBaldCharacters;
		}

		/// <summary>
		/// Swaps the body mesh, records the body type and tints the body with the skin color only.
		/// </summary>
		void BuildBody(ref BuildParameters parameters) {
			var body = bodies[parameters.bodyIndices.main];

			// This name becomes the prefix that Build later extends with the index tag.
			parameters.character.name = body.bodyType.name;
			// Save body type
			var renderer = parameters.character.transform.FindRecursive("Body");
			parameters.bodyRenderer = renderer.GetComponent<SkinnedMeshRenderer>();
			parameters.bodyRenderer.sharedMesh = body.mesh;

			// In edit mode a rebuild leaves the existing BodyType untouched; fresh builds and play
			// mode set it.
			if(Application.isPlaying || !parameters.isRebuild)
				parameters.character.BodyType = body.bodyType;

			SetMaterialProperties(
				parameters, 
				parameters.bodyRenderer,
				body.textureSets[parameters.bodyIndices.sub],
				parameters.hairAndSkin.skin.color,
				null
			);
		}
	}
}
