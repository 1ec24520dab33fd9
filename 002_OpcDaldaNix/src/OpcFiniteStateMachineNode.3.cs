/*
 * Lazily builds a finite state machine's state and transition child nodes from attributes on the
 * concrete runtime type. Each node is recorded by number in stateNodes or transitionNodes, and
 * each transition's (from, to) state pair goes into transitionStates. Because all three methods
 * are iterators, nodes are created and registered only while the caller enumerates them. Each node
 * takes the next id from the node's namespace in creation order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Opc.Ua;

namespace Opc.DaldaNix
{
	[OpcNodeType(2771U)]
	public partial class OpcFiniteStateMachineNode : OpcStateMachineNode, IOpcUaWrapper<Opc.Ua.FiniteStateMachineState>, IOpcContainer<Opc.Ua.FiniteStateMachineState>, IOpcContainer
	{
		/// <summary>
		/// Individual state attributes win; the enum named by the states attribute is used only
		/// when there are none, and with neither attribute the sequence is empty.
		/// </summary>
		private IEnumerable<OpcStateNode> CreateStateNodes()
		{
			Type type = this.GetType();
			OpcNamespace @namespace = this.Namespace;
			IEnumerable<OpcStateMachineStateAttribute> enumerable = AttributeReader.GetCustomAttributes<OpcStateMachineStateAttribute>(type);
			OpcStateMachineStatesAttribute customAttribute = AttributeReader.GetCustomAttribute<OpcStateMachineStatesAttribute>(type);
			if (enumerable.Any())
			{
				foreach (OpcStateMachineStateAttribute current in enumerable)
				{
					string name = current.Name;
					uint num = current.Number;
					this.AddStateNumber(num);
					OpcStateNode opcStateNode = new OpcStateNode(this, name, @namespace.GetNextId(), num);
					this.stateNodes.Add(num, opcStateNode);
					yield return opcStateNode;
				}
			}
			else if (customAttribute != null)
			{
				Type statesType = customAttribute.StatesType;
				string[] names = Enum.GetNames(statesType);
				Array values = Enum.GetValues(statesType);
				for (int i = 0; i < names.Length; i++)
				{
					string name2 = names[i];
					// The boxed enum value becomes the state number, so a member valued 3 yields
					// state 3.
					uint num2 = Convert.ToUInt32(values.GetValue(i));
					this.AddStateNumber(num2);
					OpcStateNode opcStateNode2 = new OpcStateNode(this, name2, @namespace.GetNextId(), num2);
					this.stateNodes.Add(num2, opcStateNode2);
					yield return opcStateNode2;
				}
			}
		}

		private IEnumerable<OpcTransitionNode> CreateTransitionNodes(IEnumerable<OpcStateMachineTransitionAttribute> transitionAttributes)
		{
			// If every transition carries an explicit number, they are emitted in ascending number
			// order; otherwise the sequence is handed to PrepareTransitions and kept in its given
			// order.
			if (transitionAttributes.All((OpcStateMachineTransitionAttribute transition) => transition.Number != null))
			{
				transitionAttributes = from transition in transitionAttributes
				orderby transition.Number.Value
				select transition;
			}
			else
			{
				this.PrepareTransitions(transitionAttributes);
			}
			// Counter for unnumbered transitions: three of them get 1, 2 and 3 in order. Only
			// explicit numbers are passed to AddTransitionNumber.
			uint num = 1U;
			OpcNamespace @namespace = this.Namespace;
			foreach (OpcStateMachineTransitionAttribute current in transitionAttributes)
			{
				uint? num2 = current.Number;
				if (num2 == null)
				{
					uint num3 = num;
					num = num3 + 1U;
					num2 = new uint?(num3);
				}
				else
				{
					this.AddTransitionNumber(num2.Value);
				}
				// Both endpoints go through EnsureStateNumber, so each transition is checked
				// against the state numbers known at that point.
				uint num4 = Convert.ToUInt32(current.From);
				this.EnsureStateNumber(num4);
				uint num5 = Convert.ToUInt32(current.To);
				this.EnsureStateNumber(num5);
				string fromName = current.FromName;
				string toName = current.ToName;
				string browseName = fromName + StringResolver.Resolve(471112915) + toName;
				OpcTransitionNode opcTransitionNode = new OpcTransitionNode(this, browseName, @namespace.GetNextId(), num2.Value);
				this.transitionNodes.Add(num2.Value, opcTransitionNode);
				// Keyed by the same transition number as transitionNodes, so the node and its
				// endpoint pair can be looked up together.
				this.transitionStates.Add(num2.Value, new ValueTuple<uint, uint>(num4, num5));
				yield return opcTransitionNode;
			}
		}

		private IEnumerable<OpcTransitionNode> CreateEnumTransitionNodes(OpcStateMachineTransitionsAttribute transitionsAttribute)
		{
			OpcNamespace @namespace = this.Namespace;
			Type statesType = transitionsAttribute.StatesType;
			bool isLoop = transitionsAttribute.IsLoop;
			string[] names = Enum.GetNames(statesType);
			Array values = Enum.GetValues(statesType);
			// Enum members form a chain in declaration order: for A, B, C this gives A→B and B→C,
			// and with IsLoop also C→A. An empty enum produces nothing.
			int num = isLoop ? names.Length : (names.Length - 1);
			for (int i = 0; i < num; i++)
			{
				// The transition number is the enum value of the source state, so each transition
				// shares its number with the state it leaves.
				uint transitionNumber = Convert.ToUInt32(values.GetValue(i));
				this.AddTransitionNumber(transitionNumber);
				string text = null;
				uint num2 = 0U;
				uint num3 = 0U;
				if (i < names.Length - 1)
				{
					num2 = Convert.ToUInt32(values.GetValue(i));
					num3 = Convert.ToUInt32(values.GetValue(i + 1));
					text = names[i] + StringResolver.Resolve(471112915) + names[i + 1];
				}
				else
				{
					num2 = Convert.ToUInt32(values.GetValue(i));
					num3 = Convert.ToUInt32(values.GetValue(0));
					text = names[i] + StringResolver.Resolve(471112915) + names[0];
				}
				OpcTransitionNode opcTransitionNode = new OpcTransitionNode(this, text, @namespace.GetNextId(), transitionNumber);
				this.transitionNodes.Add(transitionNumber, opcTransitionNode);
				this.transitionStates.Add(transitionNumber, new ValueTuple<uint, uint>(num2, num3));
				yield return opcTransitionNode;
			}
		}
	}
}
