/*
 * A MonoBehaviour whose OnEnable is empty, so it adds no behavior.
 */
using UnityEngine;

namespace TalroDor.Boing
{
    public class SetUi3DElement : MonoBehaviour
    {
        void OnEnable()
        {
            
        }
    }

}
