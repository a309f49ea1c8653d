/*
 * Player-controlled bike. Update turns the vertical axis into speed, the horizontal axis into yaw
 * and the fire buttons into kick animations. It also walks the waypoint chain to turn the distance
 * still to go into distance covered. Animation events call Kick, which pushes one nearby NPC
 * inside a 45-degree cone. A crash calls GameOver before the base crash handling runs.
 */
using UnityEngine;

public class Player : Bike
{
    public static Player instance;
    public AudioSource kickImpactAudio;
    public AudioClip kickSound;

    [Header("Player")]
    public float kickPower = 5;

    [HideInInspector]
    public Road currentRoad;

    [HideInInspector]
    public Waypoint currentWaypoint;

    private float _roadPosition = 0;

    public float roadPosition { get { return _roadPosition; } }

    protected override void Awake()
    {
        if(instance == null)
        {
            instance = this;
        }

        base.Awake();
    }

    // 毎フレーム実行 (物理演算は FixedUpdate を使用)
    void Update()
    {
        // 大破済みか判定
        if (isCrashed) return;

        // 減速処理
        speed -= damping * Time.deltaTime;
        // e.g. damping 1 at 60 fps removes about 0.017 per frame; the floor stops coasting from
        // going below zero.
        speed = Mathf.Max(0, speed);

        // アクセル処理
        speed += accelerlation * Input.GetAxis("Vertical") * Time.deltaTime;
        // Only the top is capped after accelerating.
        speed = Mathf.Min(speed, maxSpeed);

        // ハンドル処理
        var rot = Input.GetAxis("Horizontal") * handling * Time.deltaTime;
        // Multiplied on the left, so the turn is about world up; e.g. handling 40 at full input
        // gives 40 degrees per second.
        transform.rotation = Quaternion.Euler(0, rot, 0) * transform.rotation;

        // 左キック
        if (Input.GetButtonDown("Fire1"))
        {
            animator.SetTrigger("LeftKick");
        }

        // 右キック
        if (Input.GetButtonDown("Fire2"))
        {
            animator.SetTrigger("RightKick");
        }

        if(Input.GetKeyDown(KeyCode.F))
        {
            SoundManager.instance.Play("CARTOON_Boing", 1f, 1f);
        }

        // 移動先ルートの更新
        if (currentWaypoint != null && currentWaypoint.nextPoints.Count != 0)
        {
            // 最終目的ポイントまでの距離を調べる
            foreach (var near in currentWaypoint.nextPoints)
            {
                // 最終目的ポイントまでの距離を調べる
                var d = Vector3.Distance(transform.position, near.transform.position);
                // The first next point within radius+1 becomes current, so at most one waypoint is
                // passed per frame.
                if (d <= near.radius+1)
                {
                    currentWaypoint = near;
                    break;
                }
            }
        }

        // 到着距離を算出する
        if (currentWaypoint != null && currentWaypoint.nextPoints.Count != 0)
        {
            // 次の目的地までの距離を計算
            _roadPosition = Vector3.Distance(transform.position, currentWaypoint.nextPoints[0].transform.position);

            Waypoint iter = currentWaypoint.nextPoints[0];
            while (iter.nextPoints.Count != 0)
            {
                _roadPosition += Vector3.Distance(iter.transform.position, iter.nextPoints[0].transform.position);
                iter = iter.nextPoints[0];
            }

            // 残り距離を走行距離に変換
            _roadPosition = RoadGenerator.instance.totalDistance - _roadPosition;
        }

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

        // ゲームオーバー
        GameManager.instance.GameOver();

        base.OnCrashed();
    }

    /// <summary>
    /// 蹴飛ばし処理
    /// </summary>
    public void Kick(Vector3 kickDir)
    {
        foreach (var npc in NPCManager.instance.npcList)
        {
            // 蹴飛ばしできる範囲と角度にNPCが存在するか判定
            var npcDir = npc.transform.position - transform.position;
            // An NPC counts only within 4 units and within 45 degrees of kickDir.
            if (npcDir.magnitude < 4 && Vector3.Angle(kickDir, npcDir.normalized) < 45)
            {
                // NPCが存在する場合、そこに向かう方向にベクトルを強制的に加える
                npc.velocity += npcDir.normalized * kickPower;

                // 蹴飛ばし音再生
                kickImpactAudio.Play();
                // Only the first match in list order is kicked; the push stays in its velocity,
                // which FixedUpdate adds every step.
                break;
            }
        }
    }

    /// <summary>
    /// アニメーションのタイミングで実行する
    /// 蹴り上げ音を再生
    /// </summary>
    public void PlayKickSound()
    {
        kickImpactAudio.PlayOneShot(kickSound);
    }
}
