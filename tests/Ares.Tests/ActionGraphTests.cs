/*
 * Builds small action graphs from JSON objects written to a temp folder, wires their ports by
 * field name, and checks what the nodes compute against a WorldState each test fills. A test loads
 * its objects through Load, fetches typed nodes with Get, links ports with Connect, and evaluates
 * through the ActionNodeMethodParameters that Params builds. xUnit creates a new instance of the
 * class for each test, so every test starts from its own empty world. One test instead reads the
 * data folder under the test run's base directory and checks a shipped graph unchanged.
 */
using System;
using System.IO;
using FixedPointy;
using LansaLix;
using LansaLix.Ares;
using LansaLix.Ares.ConditionalNodes;
using LansaLix.Ares.ConversionNodes;
using LansaLix.Ares.FlowNodes;
using LansaLix.Ares.MathNodes;
using LansaLix.Ares.SetupNodes;
using LansaLix.Ares.SharedSOs.ActionNodes;
using LansaLix.Ares.SharedSOs.UnitNodes;
using LansaLix.Ares.UnitStatNodes;
using LansaLix.SharedDataLoader;
using Newtonsoft.Json;
using Xunit;
using FixFromIntegerNode = LansaLix.Ares.SharedSOs.MathNodes.FixFromIntegerNode;

namespace Ares.Tests
{
    public class ActionGraphTests
    {
        /// <summary>
        /// These are the acting pair in every Params call; handle numbers surface as text, as in
        /// the "2" the direct-target test expects.
        /// </summary>
        private static readonly EntityHandle Caster = new EntityHandle(1);
        private static readonly EntityHandle Target = new EntityHandle(2);

        private readonly WorldState world = new WorldState();

        /// <summary>
        /// Loads nodes and data, each written as the shipped data files are, with the backing values
        /// of the ports among its fields; the type is the full name under LansaLix.Ares.
        /// </summary>
        private static AssetLibrary Load(params (string guid, string type, object fields)[] objects)
        {
            // A random subfolder per call keeps separate tests, and separate Load calls, from
            // reading each other's files.
            string folder = Path.Combine(Path.GetTempPath(), "ares-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            foreach (var (guid, type, fields) in objects)
                File.WriteAllText(Path.Combine(folder, guid + ".json"), JsonConvert.SerializeObject(new { type = "LansaLix.Ares." + type, name = guid, fields }));
            return new AssetLibrary(folder);
        }

        private static T Get<T>(AssetLibrary library, string guid) where T : class
        {
            // Fails the test right here when the guid is missing or holds another type, instead of
            // letting a null reach the node calls later.
            Assert.True(library.TryGetData(guid, out T data));
            return data;
        }

        private static void Connect(XNode.Node from, string output, XNode.Node to, string input)
        {
            // Both ports are looked up by field name; NodePort.Connect links them in both
            // directions, and an Override port first drops the connection it had.
            from.GetPort(output).Connect(to.GetPort(input));
        }

        private ActionNodeMethodParameters Params(AssetLibrary library)
        {
            // Caster and Target at the zero position, with the two trailing arguments left null.
            var actionState = new ActionState(Caster, Target, FixVec2.Zero, null, null);
            // Needs an ActionData under the guid "action", which is why every Load below includes
            // one.
            return new ActionNodeMethodParameters(actionState, Get<ActionData>(library, "action"), null, world, world, library);
        }

        [Fact]
        public void AGraphBuiltInCodeEvaluatesThroughItsPortsAndTheFlowTakesTheExitItsConditionNames()
        {
            // Values trace as: paramInt 7 plus the sum's backing 3 is 10, divided by paramInt2 2
            // is 5, and 5 GreaterThan the backing 4 is true, so the branch should take exitTrue.
            AssetLibrary library = Load(
                ("action", "ActionData", new { paramInt = 7, paramInt2 = 2 }),
                ("entry", "SetupNodes.ActionNodeEntry", new { }),
                ("params", "SetupNodes.ActionNodeActionParams", new { }),
                ("sum", "MathNodes.AdditionNode", new { in2 = new { value = 3 } }),
                ("quotient", "MathNodes.DivisionNode", new { }),
                ("compare", "ConditionalNodes.IntCompareNode", new { comparator = "GreaterThan", value2 = new { value = 4 } }),
                ("branch", "FlowNodes.BoolFlowControlNode", new { }),
                ("onTrue", "SharedSOs.ActionNodes.ChatActionNode", new { }),
                ("onFalse", "SharedSOs.ActionNodes.ChatActionNode", new { }));
            var parameters = Get<ActionNodeActionParams>(library, "params");
            var sum = Get<AdditionNode>(library, "sum");
            var quotient = Get<DivisionNode>(library, "quotient");
            var compare = Get<IntCompareNode>(library, "compare");
            var branch = Get<BoolFlowControlNode>(library, "branch");
            // These calls only wire ports; nothing is evaluated until the Get and Resolve calls
            // below pull values through them.
            Connect(parameters, "paramInt", sum, "in1");
            Connect(sum, "output", quotient, "in1");
            Connect(parameters, "paramInt2", quotient, "in2");
            Connect(quotient, "output", compare, "value1");
            Connect(compare, "output", branch, "input");
            Connect(Get<ActionNodeEntry>(library, "entry"), "exit", branch, "enter");
            Connect(branch, "exitTrue", Get<ChatActionNode>(library, "onTrue"), "enter");
            Connect(branch, "exitFalse", Get<ChatActionNode>(library, "onFalse"), "enter");
            ActionNodeMethodParameters methodParams = Params(library);

            Assert.Equal(5, quotient.GetInteger("output", methodParams));
            Assert.True(compare.GetBool("output", methodParams));
            // Resolve returns the node on the far side of the exit it takes: from the entry that
            // is the branch, and the branch's own Resolve then picks onTrue because compare gave
            // true.
            ActionNodeBase next = Get<ActionNodeEntry>(library, "entry").Resolve(methodParams, new WorldStateChanges());
            Assert.Same(branch, next);
            Assert.Same(Get<ChatActionNode>(library, "onTrue"), next.Resolve(methodParams, new WorldStateChanges()));
        }

        [Fact]
        public void AUnitQueryNodeReadsTheWorldStateForTheUnitItsParametersName()
        {
            // statData's backing value is the guid "might", the StatData object loaded alongside,
            // and SetStat below keys the stat by the same guid.
            AssetLibrary library = Load(
                ("action", "ActionData", new { }),
                ("might", "SharedSOs.StatData", new { }),
                ("targeting", "SetupNodes.ActionNodeTargeting", new { }),
                ("stat", "UnitStatNodes.GetUnitStatNode", new { statData = new { value = "might" } }));
            var stat = Get<GetUnitStatNode>(library, "stat");
            // The stat node takes its unit from targetEntityHandle, so it should read Target.
            Connect(Get<ActionNodeTargeting>(library, "targeting"), "targetEntityHandle", stat, "unitEntityHandle");
            world.GetUnitCombatDB().SetStat(Target, "might", 42);
            // The caster gets a different value, 9, so reading the caster by mistake would fail
            // the 42 check.
            world.GetUnitCombatDB().SetStat(Caster, "might", 9);

            Assert.Equal(42, stat.GetInteger("value", Params(library)));
        }

        /// <summary>
        /// The descriptions' example and its like: 20 percent of 200 max health is 40, and 60 of
        /// 200 health is 30 percent.
        /// </summary>
        [Fact]
        public void TheHealthPercentageNodesGiveExactPercentages()
        {
            AssetLibrary library = Load(
                ("action", "ActionData", new { }),
                ("targeting", "SetupNodes.ActionNodeTargeting", new { }),
                ("health", "UnitStatNodes.GetUnitHealthPercentageNode", new { }),
                ("share", "UnitStatNodes.GetUnitPercentageOfMaxHealthNode", new { percentage = new { value = 20 } }));
            var health = Get<GetUnitHealthPercentageNode>(library, "health");
            var share = Get<GetUnitPercentageOfMaxHealthNode>(library, "share");
            Connect(Get<ActionNodeTargeting>(library, "targeting"), "targetEntityHandle", health, "unitEntityHandle");
            Connect(Get<ActionNodeTargeting>(library, "targeting"), "targetEntityHandle", share, "unitEntityHandle");
            // The target gets 60 under this key; with its max of 200, the health node is expected
            // to give 60 × 100 / 200 = 30.
            world.GetUnitCombatDB().SetStat(Target, "nJj1wHLS", 60);
            world.GetUnitCombatDB().SetStat(Target, StatDataGuids.MaxHealth, 200);

            // The share node takes its backing 20 percent of the 200 max: 20 × 200 / 100 = 40.
            Assert.Equal((30, 40), (health.GetInteger("value", Params(library)), share.GetInteger("value", Params(library))));
        }

        /// <summary>
        /// The shipped Strike graph, its nodes and their connections loaded from data/: its damage
        /// node previews the caster's attack times the action's 150 percent, over 100, rounded down.
        /// </summary>
        [Fact]
        public void TheShippedGraphsDamagePreviewIsTheAmountItsNodesComputeFromTheCastersStatAndTheActionsPercent()
        {
            // Strike's nodes come with their shipped connections here; nothing is wired by the
            // test.
            var library = new AssetLibrary(Path.Combine(AppContext.BaseDirectory, "data"));
            // Only the caster's 31 is set, and the shipped graph reaches it through its own nodes.
            world.GetUnitCombatDB().SetStat(Caster, "SF1ScOK9", 31);

            Get<DamageFlatAmountActionNode>(library, "strkDmg1").CollectDamage(new ActionState(Caster, Target, FixVec2.Zero, null, null), Get<ActionData>(library, "actStrk1"), true,
                world, library, out int baseDamage, out int buffedDamage, out int finalDamage, out bool ignoresShield);

            // 31 × 150 / 100 is 46.5, rounded down to 46; with only one stat set, the test expects
            // base, buffed and final to agree and the shield not to be ignored.
            Assert.Equal((46, 46, 46, false), (baseDamage, buffedDamage, finalDamage, ignoresShield));
        }

        /// <summary>
        /// A caster at (4, 0) in a zone of radius 10 centred at the origin: 90 degrees from its
        /// direction to the centre, at half the radius, is (4, -5); a caster in no zone gets zero.
        /// The random point is drawn from the world's numbers within 4 of the origin and 1 to 3 of (2, 0).
        /// </summary>
        [Fact]
        public void AnArcPointLiesAroundTheCasterInItsZoneAndARandomPointBetweenTwoPositionsIsInRangeOfBoth()
        {
            // positionA is left at its backing default, the origin, so maxRangeA 4 bounds the
            // distance from it; positionB is (2, 0) with a range of 1 to 3.
            AssetLibrary library = Load(
                ("action", "ActionData", new { }),
                ("arc", "ConversionNodes.ArcToWorldPositionNode", new { angle = new { value = 90 }, percent = new { value = 0.5 } }),
                ("random", "MathNodes.RandomPointBetweenTwoPositionsNode", new { maxRangeA = new { value = 4 }, positionB = new { value = new { X = 2, Y = 0 } },
                    minRangeB = new { value = 1 }, maxRangeB = new { value = 3 } }));
            var zone = new EntityHandle(9);
            // Only a radius is given and no position is set for the zone entity; the expected
            // point fits a centre at the origin.
            world.GetCombatZoneDB().AddCombatZone(zone, (Fix)10);
            world.GetUnitCombatDB().SetCombatZoneEntityHandle(Caster, zone);
            // From (4, 0) the direction to the centre is (-1, 0); at a right angle to it and
            // scaled by 0.5 × 10 = 5 it becomes (0, -5), and (4, 0) plus that is (4, -5).
            world.GetWorldBoardDB().SetEntityPosition(Caster, new FixVec2((Fix)4, Fix.Zero));
            ActionNodeMethodParameters methodParams = Params(library);
            // Copies the world's RNG state aside before the random node draws, so the draw can be
            // replayed below.
            RNG before = world.GetRNG().CopyTo(new RNG(0));

            FixVec2 arcPoint = Get<ArcToWorldPositionNode>(library, "arc").GetFixVec2("output", methodParams);
            FixVec2 randomPoint = Get<RandomPointBetweenTwoPositionsNode>(library, "random").GetFixVec2("randomPoint", methodParams);
            // Target was never placed in a combat zone, so the arc evaluated for it should fall
            // back to zero.
            methodParams.casterEntityHandle = Target;

            // Rounded to three places because fixed-point trigonometry only comes close to the
            // exact 4 and -5.
            Assert.Equal((4.0, -5.0), (Math.Round((double)arcPoint.X, 3), Math.Round((double)arcPoint.Y, 3)));
            Assert.Equal(FixVec2.Zero, Get<ArcToWorldPositionNode>(library, "arc").GetFixVec2("output", methodParams));
            Assert.InRange((double)randomPoint.GetMagnitude(), 0, 4);
            Assert.InRange((double)(randomPoint - new FixVec2((Fix)2, Fix.Zero)).GetMagnitude(), 1, 3);
            // With the saved state restored, asking again must give the same point, which shows
            // the draw follows the world's RNG state.
            before.CopyTo(world.GetRNG());
            Assert.Equal(randomPoint, Get<RandomPointBetweenTwoPositionsNode>(library, "random").GetFixVec2("randomPoint", methodParams));
        }

        [Fact]
        public void TheConditionalUnitCountTakesTheActiveZonesLivingEnemiesAndLeavesOutPreSpawnedOnes()
        {
            AssetLibrary library = Load(
                ("action", "ActionData", new { }),
                ("count", "UnitStatNodes.GetNumConditionalUnitsNode", new { teamId = new { value = "Enemy" } }));
            var zone = new EntityHandle(9);
            world.GetCombatZoneDB().AddCombatZone(zone, (Fix)10);
            // Gives the zone a combat state, which the test name treats as the active zone the
            // count looks in.
            world.GetCombatZoneDB().SetCombatState(zone, new CombatState(TurnPhase.PlayerTurn));
            UnitCombatDB units = world.GetUnitCombatDB();
            foreach (var (id, team) in new[] { (20, Team.Enemy), (21, Team.Enemy), (22, Team.Enemy), (23, Team.Player), (24, Team.Enemy) })
            {
                units.AddUnit(new EntityHandle(id), team);
                // Unit 24 is an enemy placed in no zone.
                units.SetCombatZoneEntityHandle(new EntityHandle(id), id == 24 ? EntityHandle.InvalidEntity : zone);
            }
            units.SetIsPreSpawned(new EntityHandle(21), true);
            units.SetIsDead(new EntityHandle(22), true);

            // Of the five units only 20 counts: 21 is pre-spawned, 22 is dead, 23 is on the Player
            // team, and 24 is in no zone, so the count is 1.
            Assert.Equal(1, Get<GetNumConditionalUnitsNode>(library, "count").GetInteger("value", Params(library)));
        }

        [Fact]
        public void TheMovedWhenCastingNodeGivesTheDistanceTheCasterMoved()
        {
            AssetLibrary library = Load(
                ("action", "ActionData", new { }),
                ("targeting", "SetupNodes.ActionNodeTargeting", new { }),
                ("moved", "UnitNodes.GetPlayerMovedWhenCasting", new { }));
            var moved = Get<LansaLix.Ares.UnitNodes.GetPlayerMovedWhenCasting>(library, "moved");
            // The moved node takes its player unit from the targeting node's ownerEntityHandle
            // port.
            Connect(Get<ActionNodeTargeting>(library, "targeting"), "ownerEntityHandle", moved, "playerUnitHandle");
            world.GetUnitCombatDB().AddUnit(Caster, Team.Player);
            ActionNodeMethodParameters methodParams = Params(library);
            // Only the new position is set; the expected 5 is the length of (3, 4), so the node
            // measures from the origin in this setup.
            methodParams.casterPositionNew = new FixVec2(3, 4);

            Assert.True(moved.GetBool("output", methodParams));
            Assert.Equal((Fix)5, moved.GetFix("distanceMoved", methodParams));
        }

        [Fact]
        public void UnconnectedPortsGiveTheirBackingValueAndAHandlePortTheInvalidHandle()
        {
            AssetLibrary library = Load(
                ("action", "ActionData", new { }),
                ("sum", "MathNodes.AdditionNode", new { in1 = new { value = 2 }, in2 = new { value = 3 } }),
                ("fix", "SharedSOs.MathNodes.FixFromIntegerNode", new { input = new { value = 3 } }),
                ("isValid", "ConditionalNodes.EntityHandleIsValidNode", new { }));
            ActionNodeMethodParameters methodParams = Params(library);

            // 2 + 3 comes from the backing values alone, since no port in this test is connected.
            Assert.Equal(5, Get<AdditionNode>(library, "sum").GetInteger("output", methodParams));
            Assert.Equal((Fix)3, Get<FixFromIntegerNode>(library, "fix").GetFix("output", methodParams));
            // The handle input has neither a connection nor a written backing value, and the test
            // expects it to read as the invalid handle.
            Assert.False(Get<EntityHandleIsValidNode>(library, "isValid").GetBool("output", methodParams));
        }

        [Fact]
        public void TheDirectTargetNodeGivesTheTargetOnItsDirectTargetPort()
        {
            AssetLibrary library = Load(
                ("action", "ActionData", new { }),
                ("targeting", "SetupNodes.ActionNodeTargeting", new { }),
                ("directTarget", "SharedSOs.UnitNodes.GetUnitDirectTargetNode", new { }),
                ("text", "ConversionNodes.UnitHandleToStringNode", new { }));
            var directTarget = Get<GetUnitDirectTargetNode>(library, "directTarget");
            Connect(Get<ActionNodeTargeting>(library, "targeting"), "ownerEntityHandle", directTarget, "unitEntityHandle");
            Connect(directTarget, "directTarget", Get<UnitHandleToStringNode>(library, "text"), "input");
            // The caster's direct target is Target, handle 2, and the string node is expected to
            // print that number.
            world.GetUnitCombatDB().SetDirectTargetEntityHandle(Caster, Target);

            Assert.Equal("2", Get<UnitHandleToStringNode>(library, "text").GetString("output", Params(library)));
        }

        [Fact]
        public void DivisionByZeroAndTheClampAndModuloEdgesBehaveAsTheNodesAreWritten()
        {
            AssetLibrary library = Load(
                ("action", "ActionData", new { }),
                ("byZero", "MathNodes.DivisionNode", new { in1 = new { value = 7 } }),
                ("half", "MathNodes.DivisionNode", new { in1 = new { value = 7 }, in2 = new { value = 2 } }),
                ("clamp", "MathNodes.IntClampNode", new { input = new { value = 12 }, max = new { value = 10 } }),
                ("reversed", "MathNodes.IntClampNode", new { input = new { value = 7 }, min = new { value = 5 }, max = new { value = 3 } }),
                ("modulo", "MathNodes.ModuloNode", new { in1 = new { value = -7 }, in2 = new { value = 3 } }),
                ("moduloByZero", "MathNodes.ModuloNode", new { in1 = new { value = 7 } }));
            ActionNodeMethodParameters methodParams = Params(library);

            // 7 over the unset divisor 0 gives -1 rather than throwing.
            Assert.Equal(-1, Get<DivisionNode>(library, "byZero").GetInteger("output", methodParams));
            // Integer division truncates, so 7 / 2 is 3.
            Assert.Equal(3, Get<DivisionNode>(library, "half").GetInteger("output", methodParams));
            // 12 clamped to a max of 10, with min at its unset 0, is 10.
            Assert.Equal(10, Get<IntClampNode>(library, "clamp").GetInteger("output", methodParams));
            // With min 5 above max 3, the node throws instead of picking either bound.
            Assert.Throws<ArgumentException>(() => Get<IntClampNode>(library, "reversed").GetInteger("output", methodParams));
            // The remainder takes the dividend's sign, so -7 % 3 is -1; the quotient truncates
            // toward zero, so -7 / 3 is -2.
            Assert.Equal(-1, Get<ModuloNode>(library, "modulo").GetInteger("output", methodParams));
            Assert.Equal(-2, Get<ModuloNode>(library, "modulo").GetInteger("dividedBy", methodParams));
            // The modulo node's quotient has no zero guard: 7 over the unset 0 throws.
            Assert.Throws<DivideByZeroException>(() => Get<ModuloNode>(library, "moduloByZero").GetInteger("dividedBy", methodParams));
        }
    }
}
