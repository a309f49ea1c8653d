/*
 * AI bike that steers each frame toward a random point inside its waypoint's circle and always
 * drives at its randomised maxSpeed. When another listed NPC is within 3 units, it aims 10 degrees
 * away from it. On reaching the waypoint it takes the first next point; where there is none, it
 * keeps its last target. A crash removes it from NPCManager's list before the base crash handling
 * runs.
 */
using UnityEngine;

// NPC用のバイク
public class NPCBike : Bike
{
    // 指定するポイント
    [HideInInspector]
    public Waypoint nextPoint;

    // ポイント内での具体的な座標
    [HideInInspector]
    public Vector3 nextPosition;

    void Start()
    {
        // NPCの移動速度をランダムにする
        maxSpeed -= Random.Range(0.0f, 5.0f);
    }

    // 毎フレーム実行 (ゲームロジック)
    void Update()
    {
        // 移動先指示が終了している OR 大破済み
        if (nextPoint == null || isCrashed) return;

        // 前方にほかのバイクがいないか判定する
        NPCBike block = null;
        foreach (var npc in NPCManager.instance.npcList)
        {
            // 同じバイクは飛ばす
            if (npc == this) continue;

            // このバイクとの距離を調べる
            float d = Vector3.Distance(transform.position, npc.transform.position);
            if (d < 3.0f)
            {
                // The last listed NPC within range wins, not the nearest.
                block = npc;
            }
        }

        // 移動先を指定
        var dstPos = nextPosition;
        // Flattened so the turn is yaw only.
        dstPos.y = transform.position.y;
        Quaternion dstRot = Quaternion.LookRotation(dstPos - transform.position, Vector3.up);

        // ブロックするバイクが検知された場合
        if (block != null)
        {
            Vector3 l = block.transform.position - transform.position;
            Vector3 f = transform.forward;
            f.y = l.y = 0;

            // 衝突を避ける方向に回転
            if (Vector3.Cross(f.normalized, l.normalized).y < 0)
            {
                // A negative cross y means the blocker is on the left, so the bike aims 10 degrees
                // right of its heading.
                dstRot = transform.rotation * Quaternion.Euler(0, 10, 0);
            }
            else
            {
                dstRot = transform.rotation * Quaternion.Euler(0, -10, 0);
            }
        }

        // 徐々に向きを変える
        transform.rotation = Quaternion.RotateTowards(transform.rotation, dstRot, handling * Time.deltaTime);

        // 最終目的ポイントまでの距離を調べる
        var d2 = Vector3.Distance(transform.position, nextPoint.transform.position);
        // One unit of slack past the radius; a waypoint with no next points is never left.
        if (d2 <= nextPoint.radius+1 && nextPoint.nextPoints.Count > 0)
        {
            // 次の目的ポイントを取得
            nextPoint = nextPoint.nextPoints[0];

            // 目的地点を設定
            Vector2 c = Random.insideUnitCircle * nextPoint.radius;
            nextPosition = nextPoint.transform.position + new Vector3(c.x, 0, c.y);
        }

        // アクセルによる前進
        speed = maxSpeed;

        // デバッグ用の線を引く
        Debug.DrawLine(transform.position, nextPosition, Color.red,5);

        // 車輪の回転
        RotateWheels();
    }

    /// <summary>
    /// 大破処理
    /// </summary>
    public override void OnCrashed()
    {
        // 大破済みか判定
        if (isCrashed) 
            return;

        // NPCManagerの管理リストから除外
        NPCManager.instance.npcList.Remove(this);

        // Removed first so other NPCs and Player.Kick stop seeing this bike.
        base.OnCrashed();
    }
}
