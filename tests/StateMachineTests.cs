/*
 * Drives a state machine of three recording states by hand and compares the log of enter, update
 * and exit calls with the expected order through queueing, clearing, setting a state directly and
 * disposing.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Tests
{
	// The queue the pet's states rest on: each state runs with its parameter in the order queued.
	[Collection("Game statics")]
	public class StateMachineTests
	{
		private class Recorder : State<Transform>
		{
			private readonly string m_id;
			private readonly List<string> m_log;

			public Recorder(string id, List<string> log)
			{
				m_id = id;
				m_log = log;
			}

			public override string id { get { return m_id; } }

			public override void Enter(object param) { m_log.Add("enter " + m_id + (param != null ? " " + param : string.Empty)); }
			public override void Exit() { m_log.Add("exit " + m_id); }
			public override void Update(float dt) { m_log.Add("update " + m_id); }
		}

		private class Machine : StateMachine<Transform>
		{
			/// <summary>
			/// Static and set before construction, because the base constructor already creates the
			/// states and enters 'a' with 'first' before a Machine instance could hand a list over.
			/// </summary>
			public static List<string> log;

			public Machine() : base(new GameObject("Actor").transform, "a", "first") { }

			protected override void CreateStates()
			{
				AddState(new Recorder("a", log));
				AddState(new Recorder("b", log));
				AddState(new Recorder("c", log));
			}
		}

		[Fact]
		public void StatesRunInQueueOrderAndDisposeLeavesTheCurrentOne()
		{
			List<string> log = Machine.log = new List<string>();
			Machine machine = new Machine();
			Assert.Equal(new[] { "enter a first" }, log);

			machine.Enqueue("b", 7);
			machine.Enqueue("c");
			machine.Update(0.1f);
			machine.Dequeue();
			machine.Update(0.1f);
			machine.Dequeue();
			// With the queue empty, this Dequeue logs nothing and c stays current.
			machine.Dequeue();
			Assert.Equal(new[] { "enter a first", "update a", "exit a", "enter b 7", "update b", "exit b", "enter c" }, log);

			log.Clear();
			machine.Enqueue("a");
			machine.Clear();
			// Clear empties the queue without leaving the current state.
			machine.Dequeue();
			Assert.Empty(log);

			machine.Enqueue("a");
			machine.Set("b");
			// Set moves to b at once and drops the queued a, so this Dequeue logs nothing.
			machine.Dequeue();
			Assert.Equal(new[] { "exit c", "enter b" }, log);

			log.Clear();
			machine.Dispose();
			// After Dispose has exited b, Update reaches no state.
			machine.Update(0.1f);
			Assert.Equal(new[] { "exit b" }, log);
		}
	}
}
