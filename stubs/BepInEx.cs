// Stand-in for the BepInEx plug-in loader's types; the example host plays the loader.
using System;
using UnityEngine;

namespace BepInEx;

public class BaseUnityPlugin : MonoBehaviour { }

public class BepInPlugin : Attribute
{
    public BepInPlugin(string GUID, string Name, string Version) { }
}
