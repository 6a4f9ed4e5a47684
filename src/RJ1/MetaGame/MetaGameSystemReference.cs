/*
 * Component that holds a serialized reference to a MetaGameSystem asset.
 */
using ELRENOR;
using UnityEngine;

namespace RJ1.MetaGame
{
    public class MetaGameSystemReference : ELRENORMono
    {
        public MetaGameSystem system;
    }
}
