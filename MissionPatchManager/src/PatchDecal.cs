using UnityEngine;

namespace MissionPatchManager
{
    [KSPModule("PatchDecal")]
	public class PatchDecal : PartModule
	{
		// Visible Field Objects
		[KSPField]  
		public string textureQuadName;

		[KSPField(isPersistant = true, guiActive = false, guiActiveEditor = true)]  
		public int textureAssetIndex = 0; // Default to 1st in list

		[KSPField(isPersistant = true)]  
		public bool textureQuadVisible;

		// Hidden Objects
		public Transform textureQuadTransform = null;
        /// <summary>
        /// Highest valid patch index, used as the wrap point when cycling.
        /// </summary>
        public int textureAssetLastIndex = 0;

        // Initialization of Hidden Objects
		public override void OnAwake()
		{
            base.OnAwake();

			textureQuadTransform = part.FindModelTransform(textureQuadName);
			textureQuadVisible = true;
            // With 3 patches this is 2; the prefab, compiled while the game loads, wakes before
            // MissionPatchManager has started, and its parts read the last index when they wake.
            if (MissionPatchManager.Instance != null)
                textureAssetLastIndex = MissionPatchManager.Instance.ReturnLastTextureIndex();
		}

        public override void OnStart(StartState state)
        {
            base.OnStart(state);
            // Applies the index and visibility restored from the saved vessel, so the chosen patch
            // shows, or stays hidden, when the part starts.
            MissionPatchManager.Instance.ApplyTexture(textureQuadTransform, textureAssetIndex);
            textureQuadTransform.gameObject.SetActive(textureQuadVisible);
        }

        public override void OnLoad(ConfigNode node)
        {
            base.OnLoad(node);
            if (MissionPatchManager.Instance != null)
                MissionPatchManager.Instance.ApplyTexture(textureQuadTransform, textureAssetIndex);
        }

        public override void OnSave(ConfigNode node)
        {
            base.OnSave(node);
        }

        [KSPEvent(guiName = "Toggle Patch", guiActive = false, guiActiveEditor = true)]
        public void TogglePatch()
        {
            textureQuadVisible = !textureQuadVisible;
            textureQuadTransform.gameObject.SetActive(textureQuadVisible);
        }

        [KSPEvent(guiName = "Select Patch [Previous]", guiActive = false, guiActiveEditor = true)]
        public void PrevPatch()
        {
            // Wraps from the first patch back to the last, e.g. 0 becomes 2 with three patches.
            if (textureAssetIndex != 0)
                textureAssetIndex--;
            else
                textureAssetIndex = textureAssetLastIndex;

            MissionPatchManager.Instance.ApplyTexture(textureQuadTransform, textureAssetIndex);
        }

        [KSPEvent(guiName = "Select Patch [Next]", guiActive = false, guiActiveEditor = true)]
        public void NextPatch()
        {
            // Wraps from the last patch back to the first.
            if (textureAssetIndex != textureAssetLastIndex)
                textureAssetIndex++;
            else
                textureAssetIndex = 0;

            MissionPatchManager.Instance.ApplyTexture(textureQuadTransform, textureAssetIndex);
        }
    }
}
