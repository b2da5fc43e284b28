// A plain stand-in for the game engine's API assembly that scripts reference: only what the example
// and the tests use.
using System;

namespace Engine
{
    public class Component
    {
        [Obsolete("(UnityUpgradable) -> GetComponent<Body>()")]
        public Body body
        {
            get { return GetComponent<Body>(); }
        }

        public T GetComponent<T>() where T : Component, new()
        {
            return new T();
        }
    }

    public class Body : Component
    {
        public void AddForce(float force)
        {
        }
    }

    public class Behaviour : Component
    {
    }

    public class SoundSource
    {
    }

    [Obsolete("(UnityUpgradable) -> SoundSource")]
    public class Sound
    {
    }
}
