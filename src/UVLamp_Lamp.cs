/*
 * The lamp of the UV lamp mini-game: it follows the finger, and its light (the window's lightRect) reveals the prints.
 */
public class UVLamp_Lamp : Minigame_MovingDraggable
{
}
