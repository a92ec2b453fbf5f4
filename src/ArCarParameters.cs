/*
 * Data shape of the car configuration JSON: the car's pose and scale, plus tire distance, height,
 * camber and per-wheel rotation. Every value is kept as a string and converted to and from JSON
 * with Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace QuickType
{
    public class ArCarParameters
    {
        /// <summary>
        /// Nested objects are created up front so setters can fill a fresh instance without null
        /// checks.
        /// </summary>
        public Pose Pose = new Pose();
        public string Scale;
        public Tire Tire = new Tire();

        public static ArCarParameters FromJson(string json)
        {
            return JsonConvert.DeserializeObject<ArCarParameters>(json);
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }
    }

    public class Pose
    {
        public Position Position = new Position();
        public Rotation Rotation = new Rotation();
    }

    public class Position
    {
        /// <summary>
        /// JsonIO writes these with invariant culture, so 0.5f is stored as "0.5".
        /// </summary>
        public string X, Y, Z;
    }

    public class Rotation
    {
        public string X, Y, Z, W;
    }

    public class Tire
    {
        public Axles Distance = new Axles();
        public string Height;
        public Axles Camber = new Axles();
        public TireRotation Rotation = new TireRotation();
    }

    public class Axles
    {
        public string Front, Rear;
    }

    public class TireRotation
    {
        public string Fl, Fr, Rl, Rr;
    }
}
