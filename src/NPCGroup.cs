/*
 * Spawns one group of five NPC bikes around a waypoint. Each bike aims at a random point around
 * the waypoint's first next point, or at the waypoint itself when it has none. isSpawnd blocks a
 * second spawn, and npcList keeps the bikes that were made.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// NPCバイクのグループ
/// </summary>
public class NPCGroup
{
    // 発生済みか
    public bool isSpawnd;

    // 発生位置の道路上の位置
    public float roadPosition;

    // グループに登録されているNPCバイク
    public List<NPCBike> npcList = new List<NPCBike>();

    /// <summary>
    /// NPCのスポーン
    /// </summary>
    public void Spawn(GameObject prefab, Waypoint waypoint)
    {
        // A null waypoint returns before isSpawnd is set, so the group stays unspawned and can be
        // tried again.
        if (waypoint == null || isSpawnd) return;

        for (int i = 0; i < 5; i++)
        {
            // バイク生成
            var obj = GameObject.Instantiate(prefab);

            // Waypointの設定
            var npc = obj.GetComponent<NPCBike>();
            npcList.Add(npc);

            // 座標調整
            if (waypoint.nextPoints != null && waypoint.nextPoints.Count > 0)
            {
                // どこかのポイントへの移動命令を出す
                npc.nextPoint = waypoint.nextPoints[0];
            }
            else
            {
                // The last waypoint has no next point, so the bike heads for the waypoint itself.
                npc.nextPoint = waypoint;
            }

            // デフォルト位置はポイントからのランダム
            var rnd = Random.insideUnitCircle * waypoint.radius;
            // The offset uses the spawn waypoint's radius, not the target's.
            npc.nextPosition = npc.nextPoint.transform.position + new Vector3(rnd.x, 0, rnd.y);
    
            // 出現座標はランダム
            rnd = Random.insideUnitCircle * waypoint.radius;
            var pos = waypoint.transform.position + new Vector3(rnd.x, 0, rnd.y);
            
            // 接地判定
            if (Physics.Raycast(pos + Vector3.up, Vector3.down, out RaycastHit hit, 1))
            {
                // The ray reaches from 1 unit above down to the waypoint's height; on a hit the
                // bike sits 0.2 above it, otherwise it keeps that height.
                pos = hit.point + new Vector3(0, 0.2f, 0);
            }
            npc.transform.position = pos;

            // 移動先の方向に向かせる
            var dir = npc.nextPosition - npc.transform.position;
            // Flattened so the bike starts upright.
            dir.y = 0;
            npc.transform.rotation = Quaternion.LookRotation(dir.normalized);
        }

        isSpawnd = true;
    }
}
