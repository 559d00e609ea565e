/*
 * Maps each state label to one callback and, on each Update, runs the callback of the current
 * state; the callback itself may call ChangeState to pick the next step. Update does nothing until
 * ChangeState has been called once. Adding a label twice replaces its callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A simple implementation of the State Pattern. Easily manages states and the transition
/// between states.
/// </summary>
public sealed class SimpleStateMachine<TState>
{
    private readonly Dictionary<TState, StateAction> stateDictionary;
    private StateAction currentState;

    public SimpleStateMachine()
    {
        this.stateDictionary = new Dictionary<TState, StateAction>();
    }

    public TState CurrentState { get; private set; }
    
    public void AddState(TState label, Action OnUpdate)
    {
        this.stateDictionary[label] = new StateAction(OnUpdate);
    }

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException for a label never added, leaving the
    /// current state unchanged.
    /// </summary>
    public void ChangeState(TState newState)
    {
        this.currentState = this.stateDictionary[newState];
        this.CurrentState = newState;
    }

    /// <summary>
    /// A state added with a null callback is skipped, so the machine stays in that state.
    /// </summary>
    public void Update()
    {
        if (this.currentState != null && this.currentState.OnUpdate != null)
        {
            this.currentState.OnUpdate();
        }
    }

    private class StateAction
    {
        public readonly Action OnUpdate;

        public StateAction(Action OnUpdate)
        {
            this.OnUpdate = OnUpdate;
        }
    }
}
