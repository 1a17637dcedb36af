// Stand-in for the game's unit effects (Landfall.TABS): the effect base, the stun, the team holder
// and the blink.
using System;
using System.Linq;
using UnityEngine;

namespace Landfall.TABS
{
    public abstract class UnitEffectBase : MonoBehaviour
    {
        /// <summary>The target's effect of the same kind, or null when it has none yet.</summary>
        public static UnitEffectBase AddEffectToTarget(GameObject target, UnitEffectBase effect) =>
            target.GetComponentsInChildren<UnitEffectBase>().FirstOrDefault(e => e.GetType() == effect.GetType());

        public abstract void DoEffect();

        public abstract void Ping();
    }

    public class StunEffect : UnitEffectBase
    {
        public float stunTime = 1.5f;

        /// <summary>The game time until which its unit is stunned.</summary>
        public float stunnedUntil;

        public override void DoEffect() => Ping();

        public override void Ping() => stunnedUntil = Time.time + stunTime;
    }

    public class TeamHolder : MonoBehaviour
    {
        public Team team;

        public static void AddTeamHolder(GameObject target, GameObject source) => target.AddComponent<TeamHolder>().team = source.GetComponent<Unit>().Team;
    }

    public static class BlinkEffect
    {
        /// <summary>Moves the unit's rigs so that its main rig stands on the target rig.</summary>
        public static void Blink(DataHandler data, Rigidbody target, Action onBlinked)
        {
            var offset = target.position - data.mainRig.position;
            foreach (var rig in data.allRigs.AllRigs)
                rig.position += offset;
            onBlinked?.Invoke();
        }
    }
}
