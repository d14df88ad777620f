// The start: plays the Unity engine's part. Builds the car as its prefab would be, then runs one
// step of 0.02 s for each line read from standard input and prints what the car does.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class Drive
{
    public static CarController car;
    private static readonly HashSet<MonoBehaviour> started = new HashSet<MonoBehaviour>();
    private static readonly string desktop = SystemInfo.operatingSystem;

    public static void Main(string[] args)
    {
        Build(args.Contains("android"));
        string line;
        while ((line = Console.ReadLine()) != null)
            Console.WriteLine(Step(line));
    }

    public static CarController Build(bool android)
    {
        foreach (var old in Object.FindObjectsOfType<Transform>())
            Object.Destroy(old.gameObject);
        started.Clear();
        Time.time = 0;
        SystemInfo.operatingSystem = android ? "Android OS 14" : desktop;
        Screen.width = android ? 1280 : 1024;
        Screen.height = android ? 720 : 768;
        var ground = new GameObject("ground");
        ground.tag = "jimen";
        ground.AddComponent<Collider>();
        var root = new GameObject("car");
        root.transform.position = new Vector3(0, 1, 0);
        root.AddComponent<Rigidbody>();
        root.AddComponent<AudioSource>();
        car = root.AddComponent<CarController>();
        car.gearRatio = new[] { 40, 80, 120, 150 };
        car.speedoMeterDial = new Texture2D();
        car.speedoMeterPointer = new Texture2D();
        car.spark = Prefab("spark");
        car.crashSound = Prefab("crashSound");
        foreach (var corner in new[] { "FL", "FR", "RL", "RR" })
        {
            var place = new Vector3(corner[1] == 'L' ? -0.8f : 0.8f, 0, corner[0] == 'F' ? 1.3f : -1.3f);
            var wheel = Child(root, "Wheel" + corner, place).AddComponent<WheelCollider>();
            wheel.radius = 0.5f;
            wheel.suspensionDistance = 0.6f;
            var skid = wheel.gameObject.AddComponent<Skidding>();
            skid.rearWheel = corner[0] == 'R';
            skid.CarObj = root;
            skid.SkidObj = Child(wheel.gameObject, "skid", Vector3.zero);
            skid.SkidObj.AddComponent<Renderer>();
            skid.SkidObj.AddComponent<AudioSource>();
            skid.skidSmoke = Child(wheel.gameObject, "smoke", Vector3.zero);
            skid.skidSmoke.AddComponent<ParticleEmitter>();
            // As the inspector would, by the fields' names.
            var fields = typeof(CarController);
            fields.GetField("Wheel" + corner).SetValue(car, wheel);
            fields.GetField("Wheel" + corner + "Trans").SetValue(car, Child(root, "mesh", place).transform);
            fields.GetField("sus" + corner).SetValue(car, Child(root, "sus", place).transform);
        }
        Child(root, "body", Vector3.zero).AddComponent<CarBodyVibrate>();
        return car;
    }

    private static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = localPosition;
        return child;
    }

    // A prefab is an asset, not a scene object: only its copies enter the scene.
    private static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        prefab.AddComponent<DestroyTimer>();
        Object.Destroy(prefab);
        return prefab;
    }

    // One step: the line's words are held keys, X,Y words are fingers, and `hit TAG N` a collision.
    public static string Step(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Time.deltaTime = 0.02f;
        Time.time += Time.deltaTime;
        Input.keys.Clear();
        Input.touches.Clear();
        foreach (var word in words)
        {
            var xy = word.Split(',');
            if (xy.Length == 2)
                Input.touches.Add(new Touch { position = new Vector2(int.Parse(xy[0]), int.Parse(xy[1])) });
            else
                Input.keys.Add(word);
        }
        var body = car.GetComponent<Rigidbody>();
        body.force = Vector3.zero;
        Send(Live().Where(started.Add), "Start");
        Send(Live(), "FixedUpdate");
        Physics(body);
        if (words.Length == 3 && words[0] == "hit")
        {
            var other = new GameObject(words[1]);
            other.tag = words[1];
            var contact = new ContactPoint { point = car.transform.position };
            var contacts = Enumerable.Repeat(contact, int.Parse(words[2])).ToArray();
            Send(new[] { car }, "OnCollisionEnter", new Collision { transform = other.transform, contacts = contacts });
        }
        Send(Live(), "Update");
        GUI.drawn.Clear();
        GUI.rotation = 0;
        Send(Live(), "OnGUI");
        return string.Format(CultureInfo.InvariantCulture,
            "t={0:0.00} speed={1} torque={2} fbrake={3} rbrake={4} steer={5:0.##} pitch={6:0.###} needle={7:0.##} down={8} body={9:0.0000} smoke={10} screech={11} marks={12} effects={13} hp={14}",
            Time.time, car.currentSpeed, car.WheelRL.motorTorque, car.WheelFL.brakeTorque, car.WheelRL.brakeTorque,
            car.WheelFL.steerAngle, car.GetComponent<AudioSource>().pitch, GUI.drawn.Last().angle, body.force.magnitude,
            Object.FindObjectsOfType<CarBodyVibrate>()[0].transform.localPosition.y,
            PerWheel(s => s.skidSmoke.GetComponent<ParticleEmitter>().emit),
            PerWheel(s => s.SkidObj.GetComponent<AudioSource>().isPlaying),
            PerWheel(s => s.SkidObj.GetComponent<Renderer>().enabled),
            Object.FindObjectsOfType<DestroyTimer>().Length, car.Hpoint);
    }

    // One digit a wheel, FL FR RL RR: 1 where its Skidding shows the state.
    private static string PerWheel(Func<Skidding, bool> state)
    {
        return string.Concat(Wheels().Select(w => state(w.GetComponent<Skidding>()) ? 1 : 0));
    }

    private static WheelCollider[] Wheels()
    {
        return new[] { car.WheelFL, car.WheelFR, car.WheelRL, car.WheelRR };
    }

    private static MonoBehaviour[] Live()
    {
        return Object.FindObjectsOfType<MonoBehaviour>();
    }

    // Calls a method by name on each behaviour that has it, as the engine does.
    private static void Send(IEnumerable<MonoBehaviour> behaviours, string message, params object[] args)
    {
        foreach (var behaviour in behaviours.ToArray())
            behaviour.GetType().GetMethod(message)?.Invoke(behaviour, args);
    }

    // The host's physics, a few lines of its own: the rear motor torque turns the wheels, brake
    // torque slows them toward standstill, the body's velocity follows and sideways slip grows
    // with steer angle and speed.
    private static void Physics(Rigidbody body)
    {
        var wheels = Wheels();
        var rpm = car.WheelRL.rpm + (car.WheelRL.motorTorque + car.WheelRR.motorTorque) * 5 * Time.deltaTime;
        var brake = wheels.Sum(w => w.brakeTorque) * 5 * Time.deltaTime;
        rpm = rpm > 0 ? Math.Max(rpm - brake, 0) : Math.Min(rpm + brake, 0);
        body.velocity = new Vector3(0, 0, rpm * 2 * (float)Math.PI * car.WheelRL.radius / 60);
        foreach (var wheel in wheels)
        {
            wheel.rpm = rpm;
            wheel.sidewaysSlip = car.WheelFL.steerAngle * body.velocity.magnitude / 100;
        }
    }
}
