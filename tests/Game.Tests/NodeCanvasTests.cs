using System.Collections.Generic;
using Assets.Scripts.Actors.ActionAI.NCExtended.NCConditions;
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
    }
}
