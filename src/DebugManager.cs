/*
 * Shows the player's road position and the NPC count as labels, with each Print moving the next
 * label 12 pixels down.
 */
using UnityEngine;

public class DebugManager : MonoBehaviour
{
    private Rect textOffset = new Rect(0, 0, 1024, 20);

    private void OnGUI()
    {
        Print("Distance : " + Player.instance.roadPosition);
        Print("NPCs : " + NPCManager.instance.npcList.Count);

        textOffset.y = 12;
    }

    private void Print(string text)
    {
        GUI.Label(textOffset, text);
        textOffset.y += 12;
    }
}
