/*
 * Base bike shared by the player and NPC bikes. Subclasses set speed each frame, and FixedUpdate
 * turns it into rigidbody velocity, snapping to the Ground layer or adding gravity in the air. A
 * strong enough collision, or a direct call, runs OnCrashed once. That frees the rigidbody to
 * tumble, swaps the rider for a posed ragdoll that carries the bike's velocity, and hands both to
 * DynamicObjectManager. After a crash FixedUpdate returns at once, and so does each subclass's
 * Update.
 */
using UnityEngine;

// バイクの基底クラス
public class Bike : MonoBehaviour
{
    public float maxSpeed = 20f;      // 最大速度
    public float accelerlation = 1f;  // 加速力
    public float damping = 1f;        // 減速力
    public float handling = 40f;      // 回転性能
    public float strength = 1f;       // 対衝撃性能

    [HideInInspector]
    public float speed;                 // 前進速度
    [HideInInspector]
    public Vector3 velocity = default;  // 移動ベクトル

    public Animator animator;
    public Transform frontWheel;
    public Transform rearWheel;

    [Header("Ragdoll")]
    public Transform rider;          // 搭乗者の root Transform
    public GameObject ragdollPrefab; // 搭乗者のラグドール

    protected new Rigidbody rigidbody;
    protected bool isCrashed = false;

    /// <summary>
    /// Static, so every bike's Awake rewrites it with the same mask.
    /// </summary>
    protected static int groundLayer;

    protected virtual void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
        groundLayer = LayerMask.GetMask("Ground");
    }

    // 毎物理演算
    void FixedUpdate()
    {
        // 大破済みか判定
        if (isCrashed) return;
        
        // 地面に接地しているか判定
        if (Physics.Raycast(transform.position + new Vector3(0, 1, 0), Vector3.down, out RaycastHit hit, 1, groundLayer))
        {
            // 地面にいる
            rigidbody.MovePosition(hit.point); // 空中に浮いていた場合、重力に引き寄せられて地面に張り付く

            // While grounded the bike is held by the snap above instead of Physics gravity.
            rigidbody.useGravity = false;      // 地面にいる場合はPhysicsの重力を無効化する
 
            // Clears the fall speed built up in the air so it does not carry on after landing;
            // horizontal parts such as kicks stay.
            velocity.y = 0;                    // Y軸方向の移動はキャンセルする

            rigidbody.velocity = Vector3.zero; // 一時的に移動速度をリセット 
        }
        else
        {
            // 空中
            velocity += Physics.gravity * Time.fixedDeltaTime; // 重力加速度により移動ベクトルを増加させる
        }

        // 前進ベクトルの計算
        var forwardVec = transform.forward * speed;
        // The ray starts 1 unit above the pivot and reaches 1 unit down, so ground up to 1 unit
        // above the pivot counts as grounded.
        rigidbody.velocity = velocity + forwardVec;
    }

    // 車輪の回転 (見た目だけの処理)
    protected void RotateWheels()
    {
        Quaternion rot = frontWheel.localRotation;
        // Spins about X at speed*100 degrees per second, e.g. speed 20 gives 2000 degrees per
        // second; the rear wheel copies the front so both match.
        rot *= Quaternion.Euler(speed*100 * Time.deltaTime, 0, 0);
        
        frontWheel.localRotation = rot;
        rearWheel.localRotation = rot;
    }

    /// <summary>
    /// Crashes when the impulse magnitude reaches strength; squares are compared to avoid a square
    /// root, e.g. strength 2 needs sqrMagnitude of at least 4.
    /// </summary>
    private void OnCollisionEnter(Collision collision)
    {
        // 大破済みか判定
        if (isCrashed)
            return;

        // 一定以上の勢いのある衝突ならば大破する
        if (collision.impulse.sqrMagnitude >= strength * strength)
        {
            OnCrashed();
        }
    }

    // 大破処理
    public virtual void OnCrashed()
    {
        // 大破済みか判定
        if (isCrashed) 
            return;

        // Set first so later collisions and calls return early.
        isCrashed = true;

        // Physicsを利用した自由移動処理を有効にする
        rigidbody.freezeRotation = false;
        // FixedUpdate now returns early, so Physics alone moves the bike from here.
        rigidbody.useGravity = true;

        // 回転をランダムに適用
        rigidbody.angularVelocity = transform.right * Random.Range(5f, 10f);

        // ラグドール生成
        if (ragdollPrefab && rider)
        {
            // ラグドール生成
            var r = Instantiate(ragdollPrefab).transform;

            // バイクの姿勢をラグドールにコピー
            Ragdoll.CopyPose(rider, r);

            // バイクの速度をコピー
            var rigidbodies = r.GetComponentsInChildren<Rigidbody>();
            foreach (var rb in rigidbodies)
            {
                // Each ragdoll body starts with the bike's velocity so the rider keeps its
                // momentum.
                rb.velocity = rigidbody.velocity;
            }

            // 搭乗者を削除
            Destroy(rider.gameObject);

            // プレイヤーの場合はカメラの追跡対象を変更
            if (tag == "Player")
            {
                // ラグドールの頭部を探す
                Transform[] bones = r.GetComponentsInChildren<Transform>();
                foreach (Transform obj in bones)
                {
                    // 頭部を探す
                    if (obj.name == "Head")
                    {
                        // メインカメラを取得
                        Camera.main.GetComponent<TPSCamera>().target = obj;
                        // Only the first bone named "Head" becomes the camera target.
                        break;
                    }
                }
            }

            // DisableDistanceObjectを管理するオブジェクトへ渡す
            DynamicObjectManager.instance.AddProp(transform);
            // The bike and the ragdoll are both handed over; this runs only when a ragdoll was
            // made.
            DynamicObjectManager.instance.AddProp(r);
        }

        // 衝撃SE
        SoundManager.instance.Play("IMPACT_Generic_13", transform.position, 0.8f, Random.Range(0.9f, 1.1f));
    }
}
