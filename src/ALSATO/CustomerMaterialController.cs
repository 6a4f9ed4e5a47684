/*
 * Material control of a built character's renderer: it starts from the block that holds the character's
 * textures and colours, so highlights are added to them instead of wiping them.
 */
using UnityEngine;

namespace ALSATO
{
    public class CustomerMaterialController : SimpleInstancedMaterialControl
    {
        public void InitPropertyBlock(MaterialPropertyBlock block)
        {
            props = block;
            GetRenderer();
        }
    }
}
