/*
 * Declares a class whose static `Create` method takes no arguments and has an empty body. Calling
 * it has no effect, and the class holds no fields or state.
 */
using Il2CppInterop.Runtime.Injection;
using Sons.Gui;
using Sons.Jobs;
using Sons.Sound;
using SonsSdk;
using SonsSdk.Attributes;
using TheForest.Items;
using UnityEngine;
using TheForest.Items.Inventory;
using Behaviour = UnityEngine.Behaviour;
using Il2CppCollections = Il2CppSystem.Collections;
using Il2CppSystem.Collections;
using UnityEngine.SceneManagement;
using TheForest.Utils;
using Il2CppMono.Security.Authenticode;
using static TheForest.Utils.LocalPlayer;
using TheForest.Items.World;
using Il2CppSystem.Collections.Generic;
using Il2CppSystem.Linq;
using Il2CppSystem.Runtime.Remoting.Messaging;
using TheForest.Items.Core;
using TheForest.UI.Multiplayer;
using TheForest.Utils.Settings;
using SonsSdk.CommonExtensions;
using HarmonyLib;
using RedLoader;

namespace SkeletalChainsawEngine
{
    public class SkeletalChainsawEngineUi
    {
        /// <summary>
        /// Returns at once; it yields no result and builds no objects.
        /// </summary>
        public static void Create()
        {
        }
    }
}
