using System.Collections.Generic;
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
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class NodeCanvasTests
    {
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
