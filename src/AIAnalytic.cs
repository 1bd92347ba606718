/*
 * Keeps lists of registered entities sorted by their concrete type, plus a record type for
 * timestamped decisions. Initialize creates the lists and subscribes to gameplay manager
 * initialization, so it must run before Register, either from Awake when autoInit is set or by an
 * explicit call. Whenever a gameplay manager initializes in Defend mode, the three lists are
 * emptied. OnDestroy removes the subscription.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.AI.AiAnalytic;
using Core;
using Core.Enums;
using Core.InGameModels;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = System.Random;

public class DecisionLog
{
    public NodeX2 root;
    public string summarization;
    public GraphTarget graphTarget;
    public float time;

    public DecisionLog(GraphTarget graphTarget, NodeX2 root, string summarization)
    {
        this.graphTarget = graphTarget;
        this.root = root;
        this.summarization = summarization;
        // Stamps the record with Unity's game time at construction, in seconds since the game
        // started.
        time = Time.time;
    }
}
public class AIAnalytic : Singleton<AIAnalytic>
{
    public int maxLogCount = 2048;
    
    public bool autoInit;
    public bool Initialized { get; private set; }
    
    public List<Entity> Attackers { get; private set; }
    public List<Entity> Movers { get; private set; }
    public List<Entity> Heros { get; private set; }

    public void Initialize()
    {
        Attackers = new List<Entity>();
        Movers = new List<Entity>();
        Heros = new List<Entity>();
        GameplayManager.onAnyGameplayManagerInitialized += OnAnyGameplayManagerInitialized;
        Initialized = true;
    }

    public void Register(Entity entity)
    {
        if (!Initialized)
        {
            Debug.LogError("AI Analytic: Initialized == false");
            return;
        }
        // The entity is notified before it is sorted, so it is notified even when its type matches
        // none of the lists.
        entity.OnBeingRegisteredToAIAnalytic();

        // Matches the exact runtime type, so an instance of a class derived from Attacker, Mover
        // or Hero is not added to any list.
        Type type = entity.GetType();
        if (type == typeof(Attacker))
            Attackers.Add(entity);
        else if (type == typeof(Mover))
            Movers.Add(entity);
        else if (type == typeof(Hero))
            Heros.Add(entity);
    }

    protected override void Awake()
    {
        base.Awake();
        
        if (autoInit)
        {
            Initialize();
        }
    }

    protected override void OnDestroy()
    {
        GameplayManager.onAnyGameplayManagerInitialized -= OnAnyGameplayManagerInitialized;
        base.OnDestroy();
    }

    void OnAnyGameplayManagerInitialized(GameplayManager gm)
    {
        if (gm.GameSetup.gameMode == GameMode.Defend)
        {
            Attackers.Clear();
            Movers.Clear();
            Heros.Clear();
        }
    }
}
