using System.Collections.Generic;
using ActionAI.Actions.Movement;
using ActionAI.Core.AIActions;
using ActionAI.Core.AIControllers;
using ActionAI.Core.AIEvaluators;
using ActionAI.Core.AIMisc;
using ActionAI.NCExtended;
using ActionAI.NCExtended.NCActions.AIActions;
using ActionAI.NCExtended.NCActions.Movement;
using ActionAI.NCExtended.NCActions.Special;
using ActionAI.NCExtended.NCActions.Weapon;
using ActionAI.NCExtended.NCConditions;
using ActionAI.NCExtended.NCConditions.Filters;
using ActionAI.NCExtended.NCConditions.Weapon;
using ActionAI.Sensors;
using Actors.AI;
using Actors.ActionAI;
using Assets.Scripts.Actors.ActionAI.NCExtended.NCConditions;
using Evdarel;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using NodeCanvas.Tasks.Conditions;
using ParadoxNotion;
using UnityEngine;

namespace Start
{
    // The action AI's other enemies (Level scene), each the pirate with its own graphs: an interceptor that gets on the
    // player's tail, a gunboat that guards its waters with bursts and calls a wingman, the wingman, and a smuggler that
    // runs for the portal once seen. They stand in the south-east of layer 1, a wave that the player's flying in starts.
    public static partial class Scenes
    {
        static readonly Vector3 Hideout = new Vector3(165f, 300f, -100f);

        static BBParameter<Transform> Target => Var<Transform>("Target");
        static BBParameter<List<Transform>> Seen => Var<List<Transform>>("Enemies");

        static void AddVariables(GameObject enemy, params (string name, System.Type type)[] variables)
        {
            foreach (var (name, type) in variables) enemy.GetComponent<Blackboard>().AddVariable(name, type);
        }

        // A collision avoidance of the enemy's script decisions, its Avoid action weighted by nearness and angle.
        static T Avoidance<T>(GameObject enemy) where T : CollisionAvoidance
        {
            var avoid = new Avoid();
            Set(avoid, "_speedCurve", AnimationCurve.Constant(0f, 1f, 1f));
            Set(avoid, "_weightDistanceCurve", AnimationCurve.Linear(0f, 0f, 1f, 2f));
            Set(avoid, "_weightAngleCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            var part = new GameObject(typeof(T).Name).AddComponent<T>();
            part.transform.SetParent(enemy.transform, false);
            Set(part, "_avoidAction", avoid);
            return part;
        }

        // Finds the player, predicts where it flies, closes on that point and, near, keeps behind it (dodging a gun
        // pointed at it); sees no one, it circles its hideout. Its gun fires straight ahead twice a second.
        static GameObject Interceptor(Transform wingman) => Pirate("EN_Interceptor", wingman, false, Tree(() => new Selector(
            new Sequencer(
                new ConditionNode(new NCFindPlayer { Target = Target, Actors = Seen }),
                new ConditionNode(new NCIsPlayer { Target = Target }),
                new ActionNode(new NCPredictMovement { Target = Target, Result = Var<Vector3>("Predicted"), MaxPrediction = 1f }),
                new Selector(
                    new Sequencer(
                        new ConditionNode(new NCDistanceHisteresis { Target = Var<Vector3>("Predicted"), DistanceToGetIn = 40f, DistanceToGetOut = 60f }),
                        new Selector(
                            new ActionNode(new AvoidWeapons { Enemies = Seen, MaxDistance = 30f, MaxWeaponAngle = 5f }),
                            new ActionNode(new NCStayBehind { Target = Target }))),
                    new ActionNode(new NCFace { Face = Var<Vector3>("Predicted"), TargetAngle = 5f, ZoneAngle = 60f }))),
            new ActionNode(new NCFace { Face = Hideout, TargetAngle = 5f, ZoneAngle = 60f }))),
            () => new Sequencer(new ActionNode(new NCWait { WaitTime = 0.5f }), new ActionNode(new NCShootForward())),
            go =>
            {
                AddVariables(go, ("Predicted", typeof(Vector3)));
                go.GetComponent<AIPlaneController>().SetConfigData(150f, 1f, 7f, 2f);
                Avoidance<ActorsCollisionAvoidance>(go);
            });

        // Above a third of its health it flanks the strongest enemy headed into its waters, broadside on; else it goes
        // back to them. It fires bursts with spread from its accuracy and aims between them; its gun's evaluator takes
        // one action, the heaviest.
        static GameObject Gunboat(Transform wingman) => Pirate("EN_Gunboat", wingman, false, Tree(() => new Selector(
            new Sequencer(
                new ConditionNode(new NCHealthPercentage { HealthPercentage = 0.3f, CheckType = CompareMethod.GreaterThan }),
                new ConditionNode(new NCFindStrongest { Target = Target, Actors = Seen }),
                new ActionNode(new NCPredictMovement { Target = Target, Result = Var<Vector3>("Predicted"), MaxPrediction = 1f }),
                new ConditionNode(new NCDistanceBetween { Start = Var<Vector3>("Predicted"), End = Hideout, Distance = 150f, CheckType = CompareMethod.LessThan }),
                new ActionNode(new NCFlank { Flank = Target, TargetAngle = 5f, ZoneAngle = 60f, KeepDistance = true, MinDistance = 30f, ZoneDistance = 60f })),
            new ActionNode(new NCFace { Face = Hideout, TargetAngle = 5f, ZoneAngle = 60f }))),
            () => new Selector(
                new Sequencer(
                    new ActionNode(new NCShootSequence { InitialDelay = 0.5f, Cooldown = 1f, TriggerHold = 0.5f }),
                    new ActionNode(new NCShoot { Target = Target, PredictionStrength = 1f, SpreadAngle = Var<float>("Spread Angle") })),
                new ActionNode(new NCTargetWeapon { Target = Target, PredictionStrength = 1f })),
            go =>
            {
                AddVariables(go, ("Predicted", typeof(Vector3)));
                var model = go.GetComponent<AISkyActor>().Model;
                model.myType = ActorType.PirateWarmachine;
                model.healthSystem.MaxHealth = 120f;
                go.GetComponent<AIPlaneController>().SetConfigData(60f, 0.5f, 2f, 0.5f);
                GameObject weapon = go.transform.Find("Weapon").gameObject;
                Object.DestroyImmediate(weapon.GetComponent<AIBlendActionEvaluator>());
                Set(weapon.AddComponent<AISingleActionEvaluator>(), "_aiEvaluatorType", AIActionType.Fire);
                Set(weapon.AddComponent<AIWeaponBT>(), "_desiredAccuracy", 0.5f);
                Avoidance<RaycastCollisionAvoidance>(go);
            });

        // Called in, it goes for the one it was called against; hit, it turns on its last attacker; healthy enough
        // (its health sensor's share is the chance), for the weakest enemy; else it flies along with the friend ahead
        // of it, and with none it patrols the level.
        static GameObject Wingman() => Pirate("EN_Wingman", null, false, Tree(() => new Selector(
            new Sequencer(
                new ConditionNode(new NCFindSpecific { Actors = Seen, Find = Var<Transform>("FirstPriority"), Target = Target }),
                new ActionNode(new NCKeepDistance { RotateTowards = Target, KeepDistance = 30f, DistanceThreshold = 10f })),
            new Sequencer(
                new ConditionNode(new NCIsHostile()),
                new ConditionNode(new NCFindLast { Target = Target, Actors = Var<List<Transform>>("AttackedBy") }),
                new ActionNode(new NCRotateTowards { RotateTowards = Target, TargetAngle = 10f, OnlyRotate = false })),
            new Sequencer(
                new ConditionNode(new Probability { probability = Var<float>("Health") }),
                new ConditionNode(new NCFindWeakest { Target = Target, Actors = Seen }),
                new ActionNode(new NCKeepDistance { RotateTowards = Target, KeepDistance = 40f, DistanceThreshold = 10f })),
            new Sequencer(
                new ConditionNode(new NCFindSmallestAngle { Target = Var<Transform>("Leader"), Actors = Var<List<Transform>>("Friends") }),
                new ConditionNode(new NCHasTag { Target = Var<Transform>("Leader"), Tag = "Enemy" }),
                new ActionNode(new NCAlign { AlignTo = Var<Transform>("Leader"), TargetAngle = 5f, ZoneAngle = 45f })),
            new Sequencer(
                new ConditionNode(new NCNull { Target = Target }),
                new ActionNode(new NCExploreLevel { VisitedPoints = Var<int>("VisitedPoints") })))),
            null,
            go =>
            {
                // A helper itself, it calls none.
                Object.DestroyImmediate(go.GetComponent<HelpRequesterHitCount>());
                AddVariables(go, ("Leader", typeof(Transform)), ("Health", typeof(float)), ("VisitedPoints", typeof(int)));
                go.GetComponent<Blackboard>().SetValue("Health", 1f);
                Set(go.transform.Find("Sensors").gameObject.AddComponent<HealthSensor>(), "_memoryHealth", "Health");
                Avoidance<ActorsCollisionAvoidance>(go);
            });

        // A state machine: it circles its hideout until it is on the screen, dashes off, and after a moment heads for the
        // portal (it can use it; its target is forgotten as it rises); kept in sight three seconds it gives up the portal
        // and flies off through the level, vanishing at its path's end. Shot, it dives with its cargo.
        static GameObject Smuggler(Transform wingman)
        {
            var fsm = ScriptableObject.CreateInstance<FSM>();
            fsm.build = () =>
            {
                FSMState State(string name, ActionTask action) => new FSMState(name, action);
                FSMState hide = State("Hide", new NCFace { Face = Hideout, TargetAngle = 5f, ZoneAngle = 60f }), dash = State("Dash", new NCGoForward()),
                    portal = State("Portal", new NCGoToPortal()), through = State("Through", new NCFlyThroughMap { PathLength = 3 }),
                    dive = State("Dive", new NCDive { TimeToDive = 0.5f });
                hide.AddTransition(new NCInTheScreen { Padding = 0f }, dash);
                dash.AddTransition(new NCCooldown { CooldownTime = 1.5f }, portal);
                portal.AddTransition(new NCVisibleForTime { Target = Target, Enemies = Seen, ForTime = 3f }, through);
                // Each state repeats its actions (a transition without a condition back to itself), after its other transitions.
                foreach (FSMState s in new[] { hide, dash, portal, through, dive })
                {
                    if (s != dive) s.transitions.Insert(0, (new NCIsHostile(), dive));
                    s.AddTransition(null, s);
                }
                return hide;
            };
            return Pirate("EN_Smuggler", wingman, false, fsm, null, go =>
            {
                go.GetComponent<AISkyActor>().Model.CanUsePortal = true;
                Set(go.AddComponent<BlackboardResetter>(), "_variablesToReset", new[] { "Target" });
                Avoidance<SingleSpherecastCollisionAvoidance>(go);
            });
        }

        static partial void BuildEnemyGraphs()
        {
            Transform enemies = GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).transform.Find("Enemies");
            // The game's wave trigger: the player flying in at the north-west corner ends the waves before (its first is empty) and
            // starts the next, whose spawners put the enemies there. Until then the level holds none of them.
            var waves = new GameObject("SouthEastWaves");
            waves.SetActive(false);
            waves.transform.SetParent(enemies, false);
            waves.transform.position = new Vector3(175f, 300f, -62f);
            var trigger = waves.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 10f;
            waves.AddComponent<Actors.ActionAI.Test.WaveController>();
            new GameObject("Wave0").transform.SetParent(waves.transform, false);
            var wave = new GameObject("Wave1");
            wave.SetActive(false);
            wave.transform.SetParent(waves.transform, false);
            GameObject wingman = Wingman();
            // Within the level's bounds (200 from its middle), which the enemies' bounds detection keeps them in.
            Place(wave.transform, new Vector3(170f, 300f, -90f), Interceptor(wingman.transform));
            Place(wave.transform, new Vector3(160f, 300f, -105f), Gunboat(wingman.transform));
            Place(wave.transform, new Vector3(165f, 300f, -85f), wingman);
            Place(wave.transform, new Vector3(160f, 300f, -115f), Smuggler(wingman.transform));
            waves.SetActive(true);
        }
    }
}
