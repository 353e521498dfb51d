// Part of the Unity engine stand-in: the serialization attribute (a plain marker).
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
}
