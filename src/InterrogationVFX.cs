/*
 * Base for effects a speech node keeps alive while it plays; subclasses define start and stop, and
 * ParentType tells the manager where to place the instance.
 */
using ELRENOR;
using UnityEngine;

public abstract class InterrogationVFX : ELRENORMono
{
    public enum eParentType 
    {
        scene,
        canvas
    }

    public eParentType ParentType = eParentType.canvas;
    public abstract void StartVFX();
    public abstract void StopVFX();
}
