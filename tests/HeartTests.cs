/*
 * Checks Heart on its own, outside any gauntlet cast: a Red unit holding a sword is replaced by a
 * Blue copy once it takes damage.
 */
using System.Linq;
using Landfall.TABS;
using UnityEngine;
using Xunit;
using static Thanos.Tests.Host;

namespace Thanos.Tests
{
    public class HeartTests
    {
        [Fact]
        public void FirstDamageTurnsTheUnitIntoACopyOnTheOpposingTeam()
        {
            Engine.LoadScene();
            var unit = Spawn(Team.Red, 0, Sword, 400);
            unit.data.allRigs.AllRigs[2].position = new Vector3(3, 1, 2);
            var weapon = unit.WeaponHandler.rightWeapon;
            unit.gameObject.AddComponent<Heart>();
            Engine.Frame(0.1f);

            unit.data.healthHandler.TakeDamage(30);

            var copy = Object.FindObjectsOfType<Unit>().Single();
            Assert.False(unit);
            Assert.Equal(Team.Blue, copy.Team);
            Assert.Equal(300, copy.unitBlueprint.health);
            // 370 is the 400 the unit spawned with less the 30 damage, though the copy's blueprint
            // says 300.
            Assert.Equal(370, copy.data.health);
            Assert.Equal(new Vector3(3, 1, 2), copy.data.allRigs.AllRigs[2].position);
            Assert.Equal(400, unit.unitBlueprint.health);
            // The old weapon survives without a parent, and the copy gets a weapon of its own.
            Assert.True(weapon);
            Assert.Null(weapon.transform.parent);
            Assert.NotNull(copy.WeaponHandler.rightWeapon);
        }
    }
}
