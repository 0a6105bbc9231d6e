/*
 * Logs one line when the addon object wakes.
 */
using UnityEngine;

namespace UDKLDFilterCategory
{
    /// <summary>
    /// Created at the main menu, only once per game run because of true.
    /// </summary>
    [KSPAddon(KSPAddon.Startup.MainMenu, true)]
    
    class UDKEditorFilter : UnityEngine.MonoBehaviour 
    {
        private void Awake()
        {
            Debug.Log("UDKEditorFiler: Loaded.");
        }
    }

}
