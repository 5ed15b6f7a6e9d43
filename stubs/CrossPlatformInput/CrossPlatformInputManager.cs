// Stand-in for UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager (Standard Assets are not on this machine): named virtual axes.
using System.Collections.Generic;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, VirtualAxis> axes = new Dictionary<string, VirtualAxis>();

        public static void RegisterVirtualAxis(VirtualAxis axis)
        {
            if (axes.ContainsKey(axis.name)) UnityEngine.Debug.LogError("There is already a virtual axis named " + axis.name + " registered.");
            else axes.Add(axis.name, axis);
        }

        public static void UnRegisterVirtualAxis(string name) { axes.Remove(name); }

        public class VirtualAxis
        {
            float m_Value;
            public string name { get; private set; }
            public VirtualAxis(string name) { this.name = name; }
            /// <summary>
            /// Update stores the value, but this stub has no way to read it back, unlike the
            /// library's GetValue.
            /// </summary>
            public void Update(float value) { m_Value = value; }
            public void Remove() { UnRegisterVirtualAxis(name); }
        }
    }
}
