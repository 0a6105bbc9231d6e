/*
 * A part module whose only behaviour is logging when it starts.
 */
using UnityEngine;

namespace UDKLDFilterCategory
{
    class UDKCategoryModule : PartModule
    {
        public override void OnStart(StartState state)
        {
            Debug.Log("UDKCategoryModule: Started.");
        }   
    }
}
