/*
 * Drives a four-wheeled vehicle from four input flags. Each physics step, TouchPosition2 turns
 * touches or keys into the Rp, Lp, Sp and Bp flags, and Control turns them into rear motor torque,
 * brake torque and a speed-scaled front steer angle. Control also pushes the body down when fewer
 * than four wheels touched ground. Each frame, Update spins and steers the visible wheel meshes.
 * WheelPosition places them by raycast and recounts grounded wheels into hitON for the next
 * physics step, and EngineSound maps currentSpeed onto an audio pitch within the current gear
 * band. OnGUI draws a speedometer needle, and collisions spawn sparks or cost hit points.
 */
using System;
using UnityEngine;

[Serializable]
public class CarController : MonoBehaviour
{
    /// <summary>
    /// Screen size is captured once in Start; every touch zone is a fraction of these, so a later
    /// resolution change is not picked up.
    /// </summary>
    private int sw;
    private int sh;
    /// <summary>
    /// The input flags are each 0 or 1: right steer, left steer, accelerate and brake or reverse.
    /// The TouchPosition methods write them and Control reads them.
    /// </summary>
    private int Rp;
    private int Lp;
    /// <summary>
    /// Public so other components can read it; Skidding checks it to detect a slowly spinning rear
    /// wheel under throttle.
    /// </summary>
    public int Sp;
    private int Bp;
    public WheelCollider WheelFL;
    public WheelCollider WheelFR;
    public WheelCollider WheelRL;
    public WheelCollider WheelRR;
    public Transform WheelFLTrans;
    public Transform WheelFRTrans;
    public Transform WheelRLTrans;
    public Transform WheelRRTrans;
    public Transform susFL;
    public Transform susFR;
    public Transform susRL;
    public Transform susRR;
    /// <summary>
    /// Control divides the rigidbody speed in units per second by this, not the km/h currentSpeed;
    /// at or above it, steering is at highSpeedSteerAngel.
    /// </summary>
    public float lowestSteerAtSpeed = 80;
    public float lowSpeedSteerAngel = 20;
    public float highSpeedSteerAngel = 2;
    /// <summary>
    /// This is the rear brake torque applied when neither pedal is pressed, so an idle car slows
    /// down by itself.
    /// </summary>
    public float decelerationSpeed = 40;
    public float maxTorque = 30;
    /// <summary>
    /// Rear-left wheel speed in km/h, rounded to a whole number and negative when rolling
    /// backwards; Control sets it, and EngineSound, OnGUI and the down-force check read it.
    /// </summary>
    public float currentSpeed;
    public float topSpeed = 150;
    public float maxReverseSpeed = 50;
    private bool braked;
    public float maxBrakeTorque = 50;
    /// <summary>
    /// SetValues fills the grip and slip pairs, and SetSlip writes whichever pair it is given to
    /// the rear wheels.
    /// </summary>
    private float mySidewayFriction;
    private float myForwardFriction;
    private float slipSidewayFriction;
    private float slipForwardFriction;
    /// <summary>
    /// Read as ascending upper km/h limits of each gear band, used only for engine pitch; it needs
    /// at least one entry because EngineSound always reads gearRatio[gear].
    /// </summary>
    public int[] gearRatio;
    public Texture2D speedoMeterDial;
    public Texture2D speedoMeterPointer;
    public GameObject spark;
    public GameObject crashSound;
    private float timerRolling;
    /// <summary>
    /// Number of wheels, 0 to 4, whose downward ray hit a collider in the latest WheelPosition
    /// pass.
    /// </summary>
    private int hitON;
    /// <summary>
    /// Lowered by one per tekiBullet collision; Start may replace it from saved preferences.
    /// </summary>
    public int Hpoint = 10;
    /// <summary>
    /// Tilt reading used only by TouchPosition3 to pick a steering direction.
    /// </summary>
    private float rota;
    private Vector3 accel;

    public virtual void Start()
    {
        sw = Screen.width;
        sh = Screen.height;
        // centerOfMass is a Vector3 struct, so the edited copy must be assigned back to take
        // effect.
        var centerOfMass = GetComponent<Rigidbody>().centerOfMass;
        centerOfMass.y = -1.9f;
        centerOfMass.z = 0;
        GetComponent<Rigidbody>().centerOfMass = centerOfMass;
        SetValues();
        // PlayerPrefs returns 0 for a missing key, so each saved value replaces the inspector
        // default only when it is non-zero.
        var topSpeedPrefs = PlayerPrefs.GetFloat("MonsterCar_M_topSpeed");
        var maxTorquePrefs = PlayerPrefs.GetFloat("MonsterCar_M_maxTorque");
        var HpointPrefs = PlayerPrefs.GetInt("MonsterCar_M_Hpoint");
        if (topSpeedPrefs != 0)
            topSpeed = topSpeedPrefs;
        if (maxTorquePrefs != 0)
            maxTorque = maxTorquePrefs;
        if (HpointPrefs != 0)
            Hpoint = HpointPrefs;
    }

    /// <summary>
    /// Takes the rear-right wheel's current stiffness as the grip pair and fixes low slip stiffness
    /// values, so SetSlip can switch between the two pairs.
    /// </summary>
    public virtual void SetValues()
    {
        myForwardFriction = WheelRR.forwardFriction.stiffness;
        mySidewayFriction = WheelRR.sidewaysFriction.stiffness;
        slipForwardFriction = 0.04f;
        slipSidewayFriction = 0.08f;
    }

    public virtual void FixedUpdate()
    {
        // Input is read before Control so the torques of this step use the current flags.
        TouchPosition2();
        Control();
        // hitON comes from the latest WheelPosition call in Update, so this check can trail the
        // physics state by up to a frame.
        if (currentSpeed > 0 && hitON != 4) // 前に進んでいて、かつ全部のホイールが接触していないとき
            GetComponent<Rigidbody>().AddForce(Vector3.down.normalized * 50000); // 車体が宙に浮かないように...
    }

    public virtual void Update()
    {
        // rpm / 60 gives revolutions per second; times 360 and the frame time gives this frame's
        // spin, e.g. 120 rpm at 0.02 s turns the mesh 14.4 degrees.
        WheelFLTrans.Rotate((WheelFL.rpm / 60) * 360 * Time.deltaTime, 0, 0);
        WheelFRTrans.Rotate((WheelFR.rpm / 60) * 360 * Time.deltaTime, 0, 0);
        WheelRLTrans.Rotate((WheelRL.rpm / 60) * 360 * Time.deltaTime, 0, 0);
        WheelRRTrans.Rotate((WheelRR.rpm / 60) * 360 * Time.deltaTime, 0, 0);
        var frontLeftAngles = WheelFLTrans.localEulerAngles;
        // Yaw becomes the collider's steer angle minus the mesh's current z angle, read after the
        // spin above; localEulerAngles returns a copy, so it is written back.
        frontLeftAngles.y = WheelFL.steerAngle - frontLeftAngles.z;
        WheelFLTrans.localEulerAngles = frontLeftAngles;
        var frontRightAngles = WheelFRTrans.localEulerAngles;
        frontRightAngles.y = WheelFR.steerAngle - frontRightAngles.z;
        WheelFRTrans.localEulerAngles = frontRightAngles;
        // Besides placing the meshes, this refreshes hitON for the down-force check in the next
        // FixedUpdate.
        WheelPosition();
        EngineSound();
    }

    public virtual void Control()
    {
        // Negative rpm gives a negative speed; e.g. radius 0.5 at 500 rpm gives 6 × 0.5 × 500 × 60
        // / 1000 = 90.
        currentSpeed = Mathf.Round(6 * WheelRL.radius * WheelRL.rpm * 60 / 1000); // 速度をkm/hで算出する
        // Inside the speed window, with neither Sp nor Bp set, this block changes nothing, and the
        // idle branch below still zeroes the motor and front brakes.
        if (currentSpeed < topSpeed && -maxReverseSpeed < currentSpeed && !braked)
        {
            // Sp wins when both pedals are set, so Bp only acts alone.
            if (Sp == 1)
            {
                // アクセルペダルが踏まれたら後輪にモータートルクを加える
                WheelRL.motorTorque = maxTorque;
                WheelRR.motorTorque = maxTorque;
                WheelFL.brakeTorque = 0;
                WheelFR.brakeTorque = 0;
            }
            else if (Bp == 1)
            {
                // ブレーキはモータートルクの向きを反対にする
                WheelRL.motorTorque = -maxTorque;
                WheelRR.motorTorque = -maxTorque;
                // 前進中は前輪のブレーキもかける
                if (currentSpeed > 0)
                {
                    WheelFL.brakeTorque = maxBrakeTorque;
                    WheelFR.brakeTorque = maxBrakeTorque;
                }
                else
                {
                    WheelFL.brakeTorque = 0;
                    WheelFR.brakeTorque = 0;
                }
            }
        }
        else
        {
            // 速度が高くなり過ぎるとモータートルクは無くす
            WheelRL.motorTorque = 0;
            WheelRR.motorTorque = 0;
            WheelFL.brakeTorque = 0;
            WheelFR.brakeTorque = 0;
        }

        // モータートルクが掛かっていない時はブレーキを効かせて減速する
        if (Sp == 0 && Bp == 0)
        {
            // No pedal: the motor and front brakes let go, and the rear brakes alone slow the car.
            WheelRL.motorTorque = 0;
            WheelRR.motorTorque = 0;
            WheelFL.brakeTorque = 0;
            WheelFR.brakeTorque = 0;
            WheelRL.brakeTorque = decelerationSpeed;
            WheelRR.brakeTorque = decelerationSpeed;
        }
        else
        {
            // Any pedal releases the rear brakes, so they never hold against the motor torque set
            // above.
            WheelRL.brakeTorque = 0;
            WheelRR.brakeTorque = 0;
        }

        // 速度によって曲がる度合いを調整する
        var percent = GetComponent<Rigidbody>().velocity.magnitude / lowestSteerAtSpeed;
        var steer = Mathf.Lerp(lowSpeedSteerAngel, highSpeedSteerAngel, percent);
        // Rp wins when both steering flags are set; with neither, the front wheels return to
        // straight.
        if (Rp == 1)
            steer *= 1;
        else if (Lp == 1)
            steer *= -1;
        else
            steer = 0;
        // 前輪を曲げる
        WheelFL.steerAngle = steer;
        WheelFR.steerAngle = steer;
    }

    public virtual void WheelPosition()
    {
        // Each ray runs down the collider's up axis for radius plus suspension travel. A hit puts
        // the wheel one radius above the hit point; a miss hangs it at full suspension extension.
        RaycastHit hit;
        Vector3 wheelpos;
        // Reset each pass so hitON counts only the grounded wheels of this frame, 0 to 4.
        hitON = 0;
        // フロント左
        if (Physics.Raycast(WheelFL.transform.position, -WheelFL.transform.up, out hit, WheelFL.radius + WheelFL.suspensionDistance))
            wheelpos = hit.point + WheelFL.transform.up * WheelFL.radius;
        else
            wheelpos = WheelFL.transform.position - WheelFL.transform.up * WheelFL.suspensionDistance;
        WheelFLTrans.transform.position = wheelpos;
        // hit is reused for all four rays; a missed ray leaves it without a collider, so that
        // wheel is not counted.
        if (hit.collider != null)
            hitON++;
        susFL.transform.position = wheelpos;
        // フロント右
        if (Physics.Raycast(WheelFR.transform.position, -WheelFR.transform.up, out hit, WheelFR.radius + WheelFR.suspensionDistance))
            wheelpos = hit.point + WheelFR.transform.up * WheelFR.radius;
        else
            wheelpos = WheelFR.transform.position - WheelFR.transform.up * WheelFR.suspensionDistance;
        WheelFRTrans.transform.position = wheelpos;
        if (hit.collider != null)
            hitON++;
        susFR.transform.position = wheelpos;
        // リア左
        if (Physics.Raycast(WheelRL.transform.position, -WheelRL.transform.up, out hit, WheelRL.radius + WheelRL.suspensionDistance))
            wheelpos = hit.point + WheelRL.transform.up * WheelRL.radius;
        else
            wheelpos = WheelRL.transform.position - WheelRL.transform.up * WheelRL.suspensionDistance;
        WheelRLTrans.transform.position = wheelpos;
        if (hit.collider != null)
            hitON++;
        susRL.transform.position = wheelpos;
        // リア右
        if (Physics.Raycast(WheelRR.transform.position, -WheelRR.transform.up, out hit, WheelRR.radius + WheelRR.suspensionDistance))
            wheelpos = hit.point + WheelRR.transform.up * WheelRR.radius;
        else
            wheelpos = WheelRR.transform.position - WheelRR.transform.up * WheelRR.suspensionDistance;
        WheelRRTrans.transform.position = wheelpos;
        if (hit.collider != null)
            hitON++;
        susRR.transform.position = wheelpos;
    }

    /// <summary>
    /// Only the rear wheels change; WheelFrictionCurve is a struct, so each curve is copied, edited
    /// and assigned back.
    /// </summary>
    public virtual void SetSlip(float currentForwardFriction, float currentSidewayFriction)
    {
        var forwardRR = WheelRR.forwardFriction;
        forwardRR.stiffness = currentForwardFriction;
        WheelRR.forwardFriction = forwardRR;
        var forwardRL = WheelRL.forwardFriction;
        forwardRL.stiffness = currentForwardFriction;
        WheelRL.forwardFriction = forwardRL;
        var sidewaysRR = WheelRR.sidewaysFriction;
        sidewaysRR.stiffness = currentSidewayFriction;
        WheelRR.sidewaysFriction = sidewaysRR;
        var sidewaysRL = WheelRL.sidewaysFriction;
        sidewaysRL.stiffness = currentSidewayFriction;
        WheelRL.sidewaysFriction = sidewaysRL;
    }

    public virtual void EngineSound()
    {
        // gear ends at the first gear whose limit is above currentSpeed, or at the top gear, whose
        // band carries on past its limit.
        var gear = 0;
        for (; gear < gearRatio.Length - 1; gear++)
        {
            if (gearRatio[gear] > currentSpeed) // 現在の速度を超えるギアが出るまでの個数をgearに格納
                break;
        }
        float prev;
        float next;
        if (gear == 0)
            prev = 0;
        else
            prev = gearRatio[gear - 1];
        next = gearRatio[gear];
        // 現在の速度がそのギアの下限値で1になって次のギアの上限値で2になるように線形補間した値
        var aud = (Math.Abs(currentSpeed) - prev) / (next - prev) + 1;
        GetComponent<AudioSource>().pitch = aud;
    }

    public virtual void OnGUI()
    {
        // The dial fills the top-left corner at a fifth of the screen width by a tenth, using
        // integer division of the width.
        GUI.DrawTexture(new Rect(0, 0, Screen.width / 5, Screen.width / 10), speedoMeterDial);
        var pivotX = Screen.width / 10;
        var pivotY = Screen.width / 10;
        // The needle sweeps 0 to 180 degrees over 0 to 240 km/h, e.g. 120 km/h gives 90 degrees.
        // Lerp clamps, so faster speeds pin at 180 and reverse speeds use their size.
        var speedFactor = currentSpeed / 240;
        float rotationAngle;
        if (currentSpeed >= 0)
            rotationAngle = Mathf.Lerp(0, 180, speedFactor); // 速さに応じて針の傾きを0度から180度の間で可変させる
        else
            rotationAngle = Mathf.Lerp(0, 180, -speedFactor);
        // The GUI matrix is rotated after the dial is drawn, so only the pointer turns.
        GUIUtility.RotateAroundPivot(rotationAngle, new Vector2(pivotX, pivotY));
        GUI.DrawTexture(new Rect(0, 0, Screen.width / 5, Screen.width / 5), speedoMeterPointer);
    }

    public virtual void OnCollisionEnter(Collision other)
    {
        // Each contact point gets its own spark and crash-sound object, except when the other
        // object is tagged jimen, Bullet, Missile or Coin or is this same transform.
        if (other.transform.tag != "jimen" && other.transform.tag != "Bullet" && other.transform.tag != "Missile" &&
            other.transform.tag != "Coin" && other.transform != transform)
        {
            if (other.contacts.Length != 0)
            {
                for (int i = 0; i < other.contacts.Length; i++)
                {
                    Instantiate(spark, other.contacts[i].point, Quaternion.identity);
                    Instantiate(crashSound, other.contacts[i].point, Quaternion.identity);
                }
            }
        }

        // tekiBullet is not among the excluded tags, so such a hit both spawns effects and costs
        // one hit point.
        if (other.transform.tag == "tekiBullet")
        {
            Hpoint -= 1;
        }
    }

    public virtual void OnCollisionExit(Collision other)
    {
    }

    /// <summary>
    /// Under this scheme the accelerator is always on. On Android the lowest quarter's leftmost
    /// sixth steers left and the next sixth right, while a right-edge band between a quarter and
    /// half height brakes and cancels acceleration. On other systems the arrow keys steer and x
    /// swaps accelerate for brake.
    /// </summary>
    public virtual void TouchPosition1()
    {
        if (SystemInfo.operatingSystem.Contains("Android")) // Android
        {
            Lp = 0;
            Rp = 0;
            Sp = 1;
            Bp = 0;
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.touchCount > 0 && Input.GetTouch(i).position.x < sw / 6 && Input.GetTouch(i).position.y < sh / 4)
                Lp = 1;
                if (Input.touchCount > 0 && Input.GetTouch(i).position.x > sw / 6 && Input.GetTouch(i).position.x < sw * 2 / 6 && Input.GetTouch(i).position.y < sh / 4)
                Rp = 1;
                if (Input.touchCount > 0 && Input.GetTouch(i).position.x > sw * 5 / 6 && Input.GetTouch(i).position.y < sh * 2 / 4 && Input.GetTouch(i).position.y > sh / 4)
                {
                    Bp = 1;
                    Sp = 0;
                }
            }
        }
        else // Windows用
        {
            if (Input.GetKey("right")) // 右
                Rp = 1;
            else
                Rp = 0;
            if (Input.GetKey("left")) // 左
                Lp = 1;
            else
                Lp = 0;
            Sp = 1;
            if (Input.GetKey("x")) // 後進
            {
                Bp = 1;
                Sp = 0;
            }
            else
                Bp = 0;
        }
    }

    /// <summary>
    /// FixedUpdate uses this scheme. Flags are cleared and then set by any touch in a zone, so
    /// several fingers can press several controls. On 1920×1080, left steer is x &lt; 320, y &lt;
    /// 270; accelerate is the right sixth below a fifth of the height, brake the fifth above it. A
    /// touch exactly on a boundary matches neither side.
    /// </summary>
    public virtual void TouchPosition2()
    {
        if (SystemInfo.operatingSystem.Contains("Android")) // Android
        {
            Lp = 0;
            Rp = 0;
            Sp = 0;
            Bp = 0;
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.touchCount > 0 && Input.GetTouch(i).position.x < sw / 6 && Input.GetTouch(i).position.y < sh / 4)
                Lp = 1;
                if (Input.touchCount > 0 && Input.GetTouch(i).position.x > sw / 6 && Input.GetTouch(i).position.x < sw * 2 / 6 && Input.GetTouch(i).position.y < sh / 4)
                Rp = 1;
                if (Input.touchCount > 0 && Input.GetTouch(i).position.x > sw * 5 / 6 && Input.GetTouch(i).position.y < sh / 5)
                Sp = 1;
                if (Input.touchCount > 0 && Input.GetTouch(i).position.x > sw * 5 / 6 && Input.GetTouch(i).position.y < sh * 2 / 5 && Input.GetTouch(i).position.y > sh / 5)
                Bp = 1;
            }
        }
        else // Windows用
        {
            if (Input.GetKey("right")) // 右
                Rp = 1;
            else
                Rp = 0;
            if (Input.GetKey("left")) // 左
                Lp = 1;
            else
                Lp = 0;
            if (Input.GetKey("z")) // 前進
                Sp = 1;
            else
                Sp = 0;
            if (Input.GetKey("x")) // 後進
                Bp = 1;
            else
                Bp = 0;
        }
    }

    /// <summary>
    /// Tilt steering: acceleration x above 0.08 steers right, below −0.08 steers left, with a dead
    /// band between. The pedals are right-edge touch zones in the lowest quarter and the quarter
    /// above it, and other systems use the arrow keys plus z and x.
    /// </summary>
    public virtual void TouchPosition3()
    {
        if (SystemInfo.operatingSystem.Contains("Android")) // Android
        {
            Lp = 0;
            Rp = 0;
            Sp = 0;
            Bp = 0;
            accel = Input.acceleration;
            rota = accel.x;
            if (rota > 0.08f)
                Rp = 1;
            if (rota < -0.08f)
                Lp = 1;
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.touchCount > 0 && Input.GetTouch(i).position.x > sw * 5 / 6 && Input.GetTouch(i).position.y < sh / 4)
                Sp = 1;
                if (Input.touchCount > 0 && Input.GetTouch(i).position.x > sw * 5 / 6 && Input.GetTouch(i).position.y < sh * 2 / 4 && Input.GetTouch(i).position.y > sh / 4)
                Bp = 1;
            }
        }
        else // Windows用
        {
            if (Input.GetKey("right")) // 右
                Rp = 1;
            else
                Rp = 0;
            if (Input.GetKey("left")) // 左
                Lp = 1;
            else
                Lp = 0;
            if (Input.GetKey("z")) // 前進
                Sp = 1;
            else
                Sp = 0;
            if (Input.GetKey("x")) // 後進
                Bp = 1;
            else
                Bp = 0;
        }
    }

    public virtual void Main()
    {
    }
}
