// Stand-in for the Unity engine: assets, renderers, particles, animator, 2D colliders and bodies, canvas group; they only hold state.
using System.Collections.Generic;

namespace UnityEngine;

/// <summary>
/// Here these components just store their fields: nothing is drawn, animated, emitted or simulated,
/// and Sprite, Material, Texture and Rigidbody2D hold no data, unlike Unity's.
/// </summary>
public class Sprite : Object
{
}

public class Material : Object
{
}

public class Texture : Object
{
}

public class Renderer : Component
{
    public bool enabled = true;
    public string sortingLayerName = "Default";
    public int sortingOrder;
    public Material material;
}

public class SpriteRenderer : Renderer
{
    public Sprite sprite;
    public Color color = Color.white;
}

public class TrailRenderer : Renderer
{
    public float time = 5f;
    public Color startColor = Color.white, endColor = Color.white;
}

public class ParticleSystem : Component
{
    MinMaxGradient mainStartColor = new MinMaxGradient(Color.white), trailsColor = new MinMaxGradient(Color.white);

    public bool isPlaying { get; private set; }

    public MainModule main => new MainModule(this);

    public TrailModule trails => new TrailModule(this);

    public void Play() => isPlaying = true;

    public void Stop() => isPlaying = false;

    /// <summary>Writes through to its system.</summary>
    public struct MainModule
    {
        readonly ParticleSystem system;

        internal MainModule(ParticleSystem system) => this.system = system;

        public MinMaxGradient startColor { get => system.mainStartColor; set => system.mainStartColor = value; }
    }

    /// <summary>Writes through to its system.</summary>
    public struct TrailModule
    {
        readonly ParticleSystem system;

        internal TrailModule(ParticleSystem system) => this.system = system;

        public MinMaxGradient colorOverLifetime { get => system.trailsColor; set => system.trailsColor = value; }
    }

    public struct MinMaxGradient
    {
        public MinMaxGradient(Color color)
        {
            this.color = colorMin = colorMax = color;
        }

        public MinMaxGradient(Color min, Color max)
        {
            color = max;
            colorMin = min;
            colorMax = max;
        }

        /// <summary>
        /// These are read-only here, while Unity lets color, colorMin and colorMax be set on a
        /// gradient, so build a new gradient instead.
        /// </summary>
        public Color color { get; }
        public Color colorMin { get; }
        public Color colorMax { get; }
    }
}

/// <summary>Holds its parameters; a trigger stays set.</summary>
public class Animator : Behaviour
{
    readonly List<string> set = new List<string>();

    public void SetTrigger(string name) => SetBool(name, true);

    public void SetBool(string name, bool value)
    {
        set.Remove(name);
        if (value)
        {
            set.Add(name);
        }
    }

    public bool GetBool(string name) => set.Contains(name);
}

/// <summary>World extents ignore rotation and scale.</summary>
public class Collider2D : Behaviour
{
    public bool isTrigger;
    public Vector2 offset;
}

public class BoxCollider2D : Collider2D
{
    public Vector2 size = Vector2.one;
}

public class CircleCollider2D : Collider2D
{
    public float radius = 0.5f;
}

public class Rigidbody2D : Component
{
}

public class CanvasGroup : Behaviour
{
    public float alpha = 1f;
    public bool interactable = true;
}
