// Goes through the example's scene and step. The engine stand-in's state is static, so these run
// one at a time, in one class.
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Drive.Build empties the scene, clears the started set and sets Time.time to 0, but leaves
/// PlayerPrefs and Input as they are, so those carry over from one test to the next.
/// </summary>
public class CarTests
{
    /// <summary>
    /// Each call is one 0.02 s step, so a count of 50 is one second.
    /// </summary>
    private static void Steps(string line, int count)
    {
        for (int i = 0; i < count; i++)
            Drive.Step(line);
    }

    private static int Effects(string name)
    {
        // A null name counts every live effect; Build destroys the prefabs themselves, so only
        // their copies are counted.
        return Object.FindObjectsOfType<DestroyTimer>().Count(e => name == null || e.gameObject.name == name);
    }

    [Fact]
    public void KeysDriveReverseAndCoast()
    {
        var car = Drive.Build(false);
        Drive.Step("z");
        Assert.Equal(30, car.WheelRL.motorTorque);
        Assert.Equal(30, car.WheelRR.motorTorque);
        // This x comes right after a forward step, and the front wheels brake; when the car is
        // already backing, as in FrontBrakesAreOffWhileReversing, they stay at 0.
        Drive.Step("x");
        Assert.Equal(-30, car.WheelRL.motorTorque);
        Assert.Equal(-30, car.WheelRR.motorTorque);
        Assert.Equal(50, car.WheelFL.brakeTorque);
        Assert.Equal(50, car.WheelFR.brakeTorque);
        Drive.Step("");
        Assert.Equal(40, car.WheelRL.brakeTorque);
        Assert.Equal(40, car.WheelRR.brakeTorque);
        Assert.Equal(0, car.WheelRL.motorTorque);
        Assert.Equal(0, car.WheelRR.motorTorque);
        Assert.Equal(0, car.WheelFL.brakeTorque);
        Assert.Equal(0, car.WheelFR.brakeTorque);
    }

    [Fact]
    public void AndroidTouchZonesDriveAndSteer()
    {
        // Android sets a 1280 by 720 screen: touches at x 1250 drive (y 50 forward, y 200
        // reverse), and touches at x 100 and 300 steer opposite ways.
        var car = Drive.Build(true);
        Drive.Step("1250,50");
        Assert.Equal(30, car.WheelRL.motorTorque);
        Drive.Step("1250,200");
        Assert.Equal(-30, car.WheelRL.motorTorque);
        Drive.Step("100,50");
        Assert.True(car.WheelFL.steerAngle < 0);
        Drive.Step("300,50");
        Assert.True(car.WheelFL.steerAngle > 0);
        // Keys are not read on this build: z and right give no steer and the same 40 rear brake as
        // a keyless step.
        Drive.Step("z right");
        Assert.Equal(0, car.WheelFL.steerAngle);
        Assert.Equal(40, car.WheelRL.brakeTorque);
    }

    [Fact]
    public void OtherSchemesAccelerateByDefaultAndSteerByTilt()
    {
        var car = Drive.Build(true);
        // This step runs Start and leaves Input with no keys or touches, so the direct calls below
        // see only what the test sets.
        Drive.Step("");
        car.TouchPosition1();
        car.Control();
        Assert.Equal(30, car.WheelRL.motorTorque);
        Input.touches.Add(new Touch { position = new Vector2(1250, 250) });
        car.TouchPosition1();
        car.Control();
        Assert.Equal(-30, car.WheelRL.motorTorque);
        Input.touches.Clear();
        // A tilt of 0.05 lies in a dead zone, while 0.2 either way steers by its sign.
        foreach (var (tilt, sign) in new[] { (0.05f, 0), (0.2f, 1), (-0.2f, -1) })
        {
            Input.acceleration = new Vector3(tilt, 0, 0);
            car.TouchPosition3();
            car.Control();
            Assert.Equal(sign, System.Math.Sign(car.WheelFL.steerAngle));
        }
    }

    [Fact]
    public void WheelsSitOnTheGroundOrHangAndDownforceHoldsALiftedCar()
    {
        var car = Drive.Build(false);
        var body = car.GetComponent<Rigidbody>();
        // At y 3 the wheels are 3 above the ground at y 0, past the 1.1 ray of radius plus
        // suspension, so they hang at 3 - 0.6 = 2.4.
        car.transform.position = new Vector3(0, 3, 0);
        Steps("", 2);
        Assert.Equal(2.4f, car.WheelRRTrans.position.y, 3);
        Assert.Equal(2.4f, car.susFL.position.y, 3);
        Assert.Equal(0, body.force.magnitude);
        Steps("z", 2);
        Assert.Equal(50000, body.force.magnitude);
        // At y 1 the ray hits at distance 1, so the mesh and suspension rest at ground plus
        // radius, 0.5.
        car.transform.position = new Vector3(0, 1, 0);
        Steps("z right", 2);
        Assert.Equal(0, body.force.magnitude);
        Assert.Equal(0.5f, car.WheelFLTrans.position.y, 3);
        Assert.Equal(0.5f, car.susRR.position.y, 3);
        Assert.Equal(car.WheelFL.steerAngle, car.WheelFLTrans.localEulerAngles.y);
        Assert.Equal(car.WheelFR.steerAngle, car.WheelFRTrans.localEulerAngles.y);
        var before = car.WheelRLTrans.localEulerAngles.x;
        Drive.Step("z");
        // A wheel at rpm turns rpm * 360 / 60 = 6 * rpm degrees a second, times the 0.02 s step.
        Assert.Equal(car.WheelRL.rpm * 6 * 0.02f, car.WheelRLTrans.localEulerAngles.x - before, 3);
    }

    [Fact]
    public void EnginePitchRisesWithinEachGear()
    {
        var car = Drive.Build(false);
        Drive.Step("");
        // The pairs fit pitch = 1 + the speed's share of its gear band: 100 is halfway through
        // 80..120, giving 1.5; -30 counts as 30 of 0..40, giving 1.75; 165 is measured in
        // 120..150, (165 - 120) / 30 = 1.5, giving 2.5.
        foreach (var (speed, pitch) in new[] { (100f, 1.5f), (150f, 2f), (165f, 2.5f), (-30f, 1.75f) })
        {
            car.currentSpeed = speed;
            car.EngineSound();
            Assert.Equal(pitch, car.GetComponent<AudioSource>().pitch, 3);
        }
    }

    [Fact]
    public void SpeedometerNeedleFollowsSpeedAndStopsAt180()
    {
        var car = Drive.Build(false);
        // The needle turns 0.75 degrees per unit of speed, with the sign dropped, up to 180: 120
        // gives 90, and 300 would give 225. drawn[0] is the dial, drawn unrotated.
        foreach (var (speed, angle) in new[] { (120f, 90f), (-60f, 45f), (300f, 180f) })
        {
            car.currentSpeed = speed;
            GUI.drawn.Clear();
            GUI.rotation = 0;
            car.OnGUI();
            Assert.Equal(0, GUI.drawn[0].angle);
            Assert.Equal(angle, GUI.drawn[1].angle, 3);
        }
    }

    [Fact]
    public void SolidHitsSparkAndEnemyBulletsHurt()
    {
        var car = Drive.Build(false);
        // Each contact point spawns one spark and one crash sound.
        Drive.Step("hit wall 3");
        Assert.Equal(3, Effects("spark"));
        Assert.Equal(3, Effects("crashSound"));
        // None of these hits, nor one from the car itself, adds effects or costs hit points; the
        // wall's 6 effects are still under two seconds old.
        foreach (var tag in new[] { "jimen", "Bullet", "Missile", "Coin" })
            Drive.Step("hit " + tag + " 2");
        car.OnCollisionEnter(new Collision { transform = car.transform, contacts = new ContactPoint[1] });
        Assert.Equal(6, Effects(null));
        Assert.Equal(10, car.Hpoint);
        Drive.Step("hit tekiBullet 1");
        Assert.Equal(9, car.Hpoint);
    }

    [Fact]
    public void StoredUpgradesReplaceTheDefaultsAndZeroKeepsThem()
    {
        // Stored values are read at Start in the first step, and zeros go back straight after
        // because PlayerPrefs outlives the test.
        Store(200, 45, 25);
        var car = Drive.Build(false);
        Drive.Step("");
        Store(0, 0, 0);
        Assert.Equal(200, car.topSpeed);
        Assert.Equal(45, car.maxTorque);
        Assert.Equal(25, car.Hpoint);
        // A stored 0 reads like a missing key, and the defaults stay.
        car = Drive.Build(false);
        Drive.Step("");
        Assert.Equal(150, car.topSpeed);
        Assert.Equal(30, car.maxTorque);
        Assert.Equal(10, car.Hpoint);
    }

    private static void Store(float topSpeed, float maxTorque, int hpoint)
    {
        PlayerPrefs.SetFloat("MonsterCar_M_topSpeed", topSpeed);
        PlayerPrefs.SetFloat("MonsterCar_M_maxTorque", maxTorque);
        PlayerPrefs.SetInt("MonsterCar_M_Hpoint", hpoint);
    }

    [Fact]
    public void SetSlipLoosensTheRearWheelsOnly()
    {
        var car = Drive.Build(false);
        Drive.Step("");
        car.SetSlip(0.04f, 0.08f);
        Assert.Equal(0.04f, car.WheelRL.forwardFriction.stiffness);
        Assert.Equal(0.04f, car.WheelRR.forwardFriction.stiffness);
        Assert.Equal(0.08f, car.WheelRL.sidewaysFriction.stiffness);
        Assert.Equal(0.08f, car.WheelRR.sidewaysFriction.stiffness);
        Assert.Equal(1, car.WheelFL.forwardFriction.stiffness);
        Assert.Equal(1, car.WheelFR.sidewaysFriction.stiffness);
    }

    [Fact]
    public void WheelsSkidOnLaunchAndInHardTurns()
    {
        var car = Drive.Build(false);
        var launch = Drive.Step("z");
        Assert.Equal(car.WheelRL.transform.position.y - 0.4f, car.WheelRL.GetComponent<Skidding>().skidSmoke.transform.position.y, 3);
        // Digits run FL FR RL RR: the first forward step skids the rear wheels only.
        Assert.Contains("smoke=0011 screech=0011 marks=0011", launch);
        // By the 61st forward step the launch skid is gone; steering right then skids all four
        // wheels, since the host's slip is steer angle times speed / 100.
        Steps("z", 59);
        Assert.Contains("smoke=0000 screech=0000 marks=0000", Drive.Step("z"));
        Assert.Contains("smoke=1111 screech=1111 marks=1111", Drive.Step("z right"));
        Assert.Contains("smoke=0000 screech=0000 marks=0000", Drive.Step("z"));
    }

    [Fact]
    public void BodyVibratesWithinItsBand()
    {
        Drive.Build(false);
        var body = Object.FindObjectsOfType<CarBodyVibrate>()[0].transform;
        // Heights must stay in a band 0.04 wide and span more than half of it.
        var heights = Enumerable.Range(0, 20).Select(i => { Drive.Step(""); return body.localPosition.y; }).ToArray();
        Assert.All(heights, height => Assert.InRange(height, 0.8453848f, 0.8853848f));
        Assert.True(heights.Max() - heights.Min() > 0.02f);
    }

    [Fact]
    public void SpawnedEffectsGoAfterTwoSeconds()
    {
        Drive.Build(false);
        // A spark and a crash sound spawn at t 0.02, last through t 1.98 and are gone by t 2.02.
        Drive.Step("hit wall 1");
        Steps("", 98);
        Assert.Equal(2, Effects(null));
        Steps("", 2);
        Assert.Equal(0, Effects(null));
    }

    [Fact]
    public void TorqueIsCutOutsideTheSpeedBand()
    {
        var car = Drive.Build(false);
        // At currentSpeed 150, the default top speed, the rear torque is cut.
        Steps("z", 150);
        Assert.Equal(150, car.currentSpeed);
        Assert.Equal(0, car.WheelRL.motorTorque);
        Assert.Equal(0, car.WheelRR.motorTorque);
        Drive.Step("");
        Drive.Step("x");
        // With topSpeed lowered under the speed just reached, x gives neither reverse torque nor
        // front braking.
        car.topSpeed = 100;
        Drive.Step("x");
        Assert.Equal(0, car.WheelRL.motorTorque);
        Assert.Equal(0, car.WheelFL.brakeTorque);
        Assert.Equal(0, car.WheelFR.brakeTorque);
        Steps("", 40);
        // Reverse ends at -50 with its torque cut.
        Steps("x", 150);
        Assert.Equal(-50, car.currentSpeed);
        Assert.Equal(0, car.WheelRR.motorTorque);
    }

    [Fact]
    public void SteeringEasesWithSpeedAndRightWins()
    {
        var car = Drive.Build(false);
        Drive.Step("left right");
        Assert.Equal(20, car.WheelFL.steerAngle);
        Assert.Equal(20, car.WheelFR.steerAngle);
        Steps("z", 100);
        // After 2 s of driving, left steer is less than the 20 degrees given at standstill.
        Drive.Step("z left");
        Assert.InRange(car.WheelFL.steerAngle, -19, -3);
    }

    [Fact]
    public void FrontBrakesAreOffWhileReversing()
    {
        var car = Drive.Build(false);
        Steps("x", 20);
        Assert.True(car.currentSpeed < 0);
        Assert.Equal(-30, car.WheelRL.motorTorque);
        Assert.Equal(0, car.WheelFL.brakeTorque);
        Assert.Equal(0, car.WheelFR.brakeTorque);
    }
}
