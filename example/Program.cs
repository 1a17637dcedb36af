// The start: plays the host's part (BepInEx loading the plug-in, then the game running a battle) on
// the stand-ins in stubs/, and prints what happens. Usage: dotnet run --project example -- SEED
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Landfall.TABS;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

// Seeding UnityEngine.Random makes a given SEED replay the same battle. With no argument the seed
// is 1, and int.Parse throws on an argument that is not a whole number.
Random.InitState(args.Length > 0 ? int.Parse(args[0]) : 1);

// BepInEx: a kept manager object, with the plug-in's classes added to it.
BepInEx.Bootstrap.Chainloader.Load(Assembly.Load("Thanos"));
// A scene load destroys every world object whose root was not kept by DontDestroyOnLoad. Single()
// below therefore proves that exactly one plug-in component survived on the kept manager, and it
// throws on none or several.
Engine.LoadScene();
Console.WriteLine($"plug-in object after a scene load: {Object.FindObjectsOfType<Thanos.Main>().Single().gameObject.name}");
// The weapon table is private, so it is read by reflection. A weapon appears in it only if the
// plug-in's load registered one.
var weapons = (Dictionary<DatabaseID, GameObject>)typeof(DM.LandfallContentDatabase).GetField("m_weapons", BindingFlags.NonPublic | BindingFlags.Instance)
    .GetValue(DM.ContentDatabase.Instance().LandfallContentDatabase);
foreach (var weapon in weapons)
    Console.WriteLine($"registered weapon {weapon.Key}: {weapon.Value.name}");

// The game: the gauntlet's holder on Blue against Red knights at several distances.
var thanos = new UnitBlueprint { health = 2000, RightWeapon = weapons.Values.Single(w => w.name == "无限手套攻击") };
thanos.Entity.Name = "Thanos";
var knight = new UnitBlueprint { health = 300 };
knight.Entity.Name = "Knight";
// Spawn puts the unit's own root first, ahead of any riders, so [0] is the unit.
var caster = thanos.Spawn(new Vector3(0, 0, 0), default, Team.Blue)[0].GetComponent<Unit>();
var distances = new[] { 3f, 4.5f, 6f, 7.5f, 20f, 30f };
var enemies = distances.Select(x => knight.Spawn(new Vector3(x, 0, 0), default, Team.Red)[0].GetComponent<Unit>()).ToList();

var stones = new Dictionary<Color, string>
{
    [new Color(0, 1, 0)] = "Time", [new Color(1, 0, 0)] = "Reality", [new Color(1, 0.647059f, 0)] = "Soul",
    [new Color(1, 1, 0)] = "Heart", [new Color(0, 0, 1)] = "Space", [new Color(2, 2, 2)] = "Snap",
};
var gauntlet = caster.GetComponentInChildren<InfinityGauntlet>();
var lights = new List<Light>();
// 300 frames of 0.25 s advance game time by 75 s.
for (int frame = 0; frame < 300; frame++)
{
    Engine.Frame(0.25f);
    // The list holds last frame's gauntlet lights. One that now reads false was destroyed during
    // this frame, and that is taken as its stone landing.
    foreach (var light in lights.Where(l => !l))
        Console.WriteLine($"{Time.time,6:0.00} s  {stones[light.color]} lands");
    lights = gauntlet.GetComponentsInChildren<Light>().ToList();
}

// With no Heart unit, the ?. yields null, which reads false below.
var turned = Object.FindObjectsOfType<Heart>().FirstOrDefault()?.GetComponent<Unit>();
if (turned)
{
    Console.WriteLine($"a Heart-turned unit on {turned.Team} takes 50 damage");
    // Damage goes through HealthHandler, so its assigned damage actions run too.
    turned.data.healthHandler.TakeDamage(50);
}

Console.WriteLine("units:");
foreach (var unit in Object.FindObjectsOfType<Unit>().OrderBy(u => u.Team))
{
    var stun = unit.GetComponentInChildren<StunEffect>();
    Console.WriteLine($"  {unit.Team,-4} {unit.gameObject.name,-7} health {unit.data.health,6:0.#}  rig scale {unit.data.allRigs.AllRigs.Max(r => r.transform.localScale.x):0.00}"
        + $"{(unit.dead ? "  dead" : "")}{(stun && stun.stunnedUntil > Time.time ? "  stunned" : "")}{(unit.GetComponent<Heart>() ? "  (Heart)" : "")}");
}
// Destroyed knights read false. The indexed Where pairs each knight with its starting distance.
Console.WriteLine("destroyed knights (by starting distance): " + string.Join(", ", distances.Where((d, i) => !enemies[i])));
