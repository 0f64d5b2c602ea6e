using System.Collections.Generic;
using Assets.Scripts.Actors.ActionAI.NCExtended.NCConditions;
using ActionAI.Actions.Movement;
using ActionAI.Core.AIActions;
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIDecisionMakers;
using ActionAI.Core.AIEvaluators;
using ActionAI.NCExtended.NCActions.Movement;
using ActionAI.NCExtended.NCActions.Special;
using ActionAI.NCExtended.NCConditions;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using ParadoxNotion;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NodeCanvasTests
    {
        // Moves the agent toward its target while running; ends once there.
        class MoveTo : ActionTask
        {
            public BBParameter<Vector3> Target;
            public int Stops;

            protected override void OnUpdate()
            {
                var t = agent.transform;
                t.position = Vector3.MoveTowards(t.position, Target.value, 5f * Time.deltaTime);
                if ((t.position - Target.value).sqrMagnitude < 0.01f)
                    EndAction(true);
            }

            protected override void OnStop() => Stops++;
        }

        [Fact]
        public void TreeOfGameConditionsGatesAnActionOverFrames() => Isolated.Run(() =>
        {
            EngineHost.RegisterScene("Test", () =>
            {
                new GameObject("Enemy").transform.position = new Vector3(10f, 0f, 0f);
                var agent = new GameObject("Agent");
                var bb = agent.AddComponent<Blackboard>();
                bb.SetValue("Enemies", new List<Transform> { GameObject.Find("Enemy").transform });
                bb.AddVariable("Target", typeof(Transform));
                bb.SetValue("Home", Vector3.zero);
                agent.AddComponent<BehaviourTreeOwner>().blackboard = bb;
            });
            EngineHost.Boot();
            var owner = GameObject.Find("Agent").GetComponent<BehaviourTreeOwner>();
            var move = new MoveTo { Target = new BBParameter<Vector3> { name = "Target" } };
            var tree = ScriptableObject.CreateInstance<BehaviourTree>();
            tree.build = () => new Sequencer(
                new ConditionNode(new NCVisibleForTime { Target = new BBParameter<Transform> { name = "Target" }, Enemies = new BBParameter<List<Transform>> { name = "Enemies" }, ForTime = 0.5f }),
                new ConditionNode(new NCDistanceBetween { Start = new BBParameter<Vector3> { name = "Target" }, End = new BBParameter<Vector3> { name = "Home" }, Distance = 20f, CheckType = CompareMethod.LessThan }),
                new ActionNode(move));
            owner.behaviour = tree;
            owner.StartBehaviour();
            Assert.NotSame(tree, owner.behaviour);
            move = (MoveTo)((ActionNode)((Sequencer)owner.behaviour.primeNode).children[2]).action;

            EngineHost.RunSeconds(0.3f);
            var bb = owner.GetComponent<Blackboard>();
            Assert.Null(bb.GetValue<Transform>("Target"));
            Assert.Equal(0f, owner.transform.position.x);
            Assert.Equal(NodeCanvas.Status.Failure, owner.Tick());

            EngineHost.RunSeconds(0.7f);
            Assert.Equal("Enemy", bb.GetValue<Transform>("Target").name);
            Assert.True(move.isRunning);
            Assert.InRange(owner.transform.position.x, 1f, 9f);

            EngineHost.RunSeconds(2f);
            Assert.Equal(10f, owner.transform.position.x, 2);
            Assert.True(move.Stops > 0);
            owner.StopBehaviour();
            Assert.False(owner.isRunning);

            var copy = Object.Instantiate(owner.gameObject).GetComponent<Blackboard>();
            copy.SetValue("Home", Vector3.one);
            Assert.Equal(Vector3.zero, bb.GetValue<Vector3>("Home"));
            Assert.Equal("Enemy", copy.GetValue<Transform>("Target").name);
        });

        // BTDecisionMaker ticks a tree of game tasks: in range, NCWait fails until 0.25 s of AI ticks
        // (rate 0.1) have passed, then Move<Seek> hands a seek toward Target to the agent's evaluator.
        [Fact]
        public void DecisionMakerTicksGameWaitAndSeekTasks() => Isolated.Run(() =>
        {
            EngineHost.RegisterScene("Test", () =>
            {
                var plane = new GameObject("Plane");
                plane.AddComponent<AIAgent>().enabled = false;
                plane.AddComponent<BaseAIActionAssigner>();
                plane.AddComponent<AISingleActionEvaluator>();
                var bb = plane.AddComponent<Blackboard>();
                bb.SetValue("Target", new Vector3(0f, 0f, 10f));
                bb.SetValue("Home", Vector3.zero);
                var tree = ScriptableObject.CreateInstance<BehaviourTree>();
                tree.build = () => new Sequencer(
                    new ConditionNode(new NCDistanceBetween { Start = new BBParameter<Vector3> { name = "Target" }, End = new BBParameter<Vector3> { name = "Home" }, Distance = 20f }),
                    new ActionNode(new NCWait { WaitTime = 0.25f }),
                    new ActionNode(new Move<Seek> { Target = new BBParameter<Vector3> { name = "Target" } }));
                plane.AddComponent<BehaviourTreeOwner>().behaviour = tree;
                plane.AddComponent<BTDecisionMaker>();
            });
            EngineHost.Boot();
            EngineHost.Frame();
            var plane = GameObject.Find("Plane");
            var dm = plane.GetComponent<BTDecisionMaker>();
            var evaluator = plane.GetComponent<AISingleActionEvaluator>();
            var bb = plane.GetComponent<Blackboard>();
            var owner = plane.GetComponent<BehaviourTreeOwner>();
            Assert.True(owner.isPaused);

            var results = new List<(NodeCanvas.Status, bool)>();
            for (int i = 0; i < 4; i++)
            {
                results.Add((owner.Tick(), evaluator.Evaluate() != null));
                EngineHost.Frame();
            }
            Assert.Equal(new[] { (NodeCanvas.Status.Failure, false), (NodeCanvas.Status.Failure, false), (NodeCanvas.Status.Success, true), (NodeCanvas.Status.Failure, false) }, results);
            Assert.Equal(1f, bb.GetValue<float>("Desired Range"));

            bb.SetValue("Target", new Vector3(30f, 0f, 0f));
            for (int i = 0; i < 5; i++)
                Assert.Equal(NodeCanvas.Status.Failure, owner.Tick());
            bb.SetValue("Target", new Vector3(-5f, 0f, 0f));
            dm.Decide(0.1f);
            Assert.Null(evaluator.Evaluate());
            dm.Decide(0.1f);
            Assert.Equal(Vector3.left, ((AIMoveDecision)evaluator.Evaluate()).MoveDirection);
        });
    }
}
