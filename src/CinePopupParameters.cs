/*
 * The data of a cinematic card (see CinePopupWindow.InitWithParameters); each kind of card has its subclass.
 */
using UnityEngine;

public class CinePopupParameters : ScriptableObject
{
}
