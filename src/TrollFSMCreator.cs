/*
 * Builds the troll's state machine as a component on the troll. It has three nested groups (loiter
 * inside alone inside peaceful), eight states, and transitions whose conditions read CH_TrollAI's
 * flags. Transitions may start or end on a group, so one rule covers every state inside it. Timed
 * transitions store a random threshold in trollFloat through their first delegate and compare
 * against it in the second. Chase, attack and search belong to no group.
 */
using UnityEngine;



public class TrollFSMCreator
{
	public static FSMMachine CreateTrollFSM(CH_TrollAI troll)
	{
		FSMMachine centralFSM = troll.gameObject.AddComponent<FSMMachine>();
		
		//Setting groups
		FSMStateGroup peacefulG = new FSMStateGroup(centralFSM, "group_Peaceful");
		FSMStateGroup aloneG = new FSMStateGroup(centralFSM, "group_Alone");
		FSMStateGroup loiterG = new FSMStateGroup(centralFSM, "group_Loiter");
		
		//Setting states
        TrollState_LoiterWander state_LoiterWander = new TrollState_LoiterWander(centralFSM);
        TrollState_LoiterStand state_LoiterStand = new TrollState_LoiterStand(centralFSM);
        TrollState_LoiterSit state_LoiterSit = new TrollState_LoiterSit(centralFSM);

        TrollState_TravelToGoal state_Travel = new TrollState_TravelToGoal(centralFSM);

		TrollState_Investigate state_Investigate = new TrollState_Investigate(centralFSM);

		TrollState_Chase state_Chase = new TrollState_Chase(centralFSM);
        TrollState_Attack state_Attack = new TrollState_Attack(centralFSM);
        TrollState_SearchForPlayer state_Search = new TrollState_SearchForPlayer(centralFSM);
		
		// Set the states as children of their groups
		state_LoiterWander.SetParentGroup(loiterG);
        state_LoiterStand.SetParentGroup(loiterG);
        state_LoiterSit.SetParentGroup(loiterG);
        // Nesting: the loiter states are in alone, and alone and investigate are in peaceful.
        loiterG.SetParentGroup(aloneG);

        state_Travel.SetParentGroup(aloneG);
        aloneG.SetParentGroup(peacefulG);
		
		state_Investigate.SetParentGroup(peacefulG);

		//==========================State Transitions=================
		//Wander to Stand
        TrollTransition transition_WanderToStand = new TrollTransition(centralFSM, state_LoiterWander, state_LoiterStand, false, troll);
        // Wanders for 15–20 s before standing.
        transition_WanderToStand.SetDelegates(() => 
        {
            transition_WanderToStand.trollFloat = UnityEngine.Random.Range(15f, 20f);
        }, () => 
        {
            return (state_LoiterWander.GetTimeInState() >= transition_WanderToStand.trollFloat);
        });

        TrollTransition transition_StandToWander = new TrollTransition(centralFSM, state_LoiterStand, state_LoiterWander, false, troll);
        transition_StandToWander.SetDelegates(() =>
        {
            transition_StandToWander.trollFloat = UnityEngine.Random.Range(10f, 20f);
        }, () =>
        {
            return (state_LoiterStand.GetTimeInState() >= transition_StandToWander.trollFloat);
        });

        // Standing has two timed exits, to wander (10–20 s) and to sit (15–20 s), each with its
        // own random threshold.
        TrollTransition transition_StandToSit = new TrollTransition(centralFSM, state_LoiterStand, state_LoiterSit, false, troll);
        transition_StandToSit.SetDelegates(() =>
        {
            transition_StandToSit.trollFloat = UnityEngine.Random.Range(15f, 20f);
        }, () =>
        {
            return (state_LoiterStand.GetTimeInState() >= transition_StandToSit.trollFloat);
        });

        TrollTransition transition_SitToWander = new TrollTransition(centralFSM, state_LoiterSit, state_LoiterWander, false, troll);
        transition_SitToWander.SetDelegates(() =>
        {
            // Sits for 30–70 s.
            transition_SitToWander.trollFloat = UnityEngine.Random.Range(30f, 70f);
        }, () =>
        {
            return (state_LoiterSit.GetTimeInState() >= transition_SitToWander.trollFloat);
        });
		
		//Peaceful to Alert
        TrollTransition transition_PtoA = new TrollTransition(centralFSM, aloneG, state_Investigate, false, troll);
        // The source is aloneG, which leaves out investigate, so this rule cannot re-enter
        // investigate from itself.
        transition_PtoA.SetDelegates(null, () =>
        {
            return (troll.detectionLevel1.IsTrue && troll.playerIsHuntable.IsTrue);
        });

		//Alert to Peaceful
        TrollTransition transition_InvestigateToAlone = new TrollTransition(centralFSM, state_Investigate, aloneG, false, troll);
        transition_InvestigateToAlone.SetDelegates(() => 
        {
            transition_InvestigateToAlone.trollFloat = UnityEngine.Random.Range(5f, 10f);
        }, () =>
        {
            // Needs 5 s without detection, and the troll not walking for 5–10 s.
            return (troll.detectionLevel1.TimeSinceTrue > 5f  && (troll.IsWalking.TimeSinceTrue > transition_InvestigateToAlone.trollFloat));
        });

		//Alert to Chase
        TrollTransition transition_AtoC = new TrollTransition(centralFSM, peacefulG, state_Chase, false, troll);
        // The source is peacefulG, so it covers investigate and every alone state. Level 2 must
        // hold for over 0.2 s.
        transition_AtoC.SetDelegates(null, () =>
        {
            return (troll.detectionLevel2.TimeTrueFor > 0.2f && troll.playerIsHuntable.IsTrue);
        });
		
		//Chase to Attack
        TrollTransition transition_CtoA = new TrollTransition(centralFSM, state_Chase, state_Attack, false, troll);
        transition_CtoA.SetDelegates(null, () =>
        {
            return (state_Chase.kill && !GameManager.Instance.PlayerOccupied);
        });

		//Chase to Search
        TrollTransition transition_ChaseToSearch = new TrollTransition(centralFSM, state_Chase, state_Search, false, troll);
        transition_ChaseToSearch.SetDelegates(() =>
        {
            transition_ChaseToSearch.trollFloat = UnityEngine.Random.Range(3f, 5f);
        }, () =>
        {
            // Gives up after 3–5 s without detection, or after the player has not been huntable
            // for 1 s.
            return (troll.detectionLevel1.TimeSinceTrue > transition_ChaseToSearch.trollFloat || troll.playerIsHuntable.TimeSinceTrue > 1f);
        });

		//Search to Chase
        TrollTransition transition_SearchToChase = new TrollTransition(centralFSM, state_Search, state_Chase, false, troll);
        transition_SearchToChase.SetDelegates(null, () =>
        {
            // Unlike the first chase, a single frame of level 2 is enough here.
            return (troll.detectionLevel2.IsTrue);
        });
		
        TrollTransition transition_SearchToPeaceful = new TrollTransition(centralFSM, state_Search, peacefulG, false, troll);
        transition_SearchToPeaceful.SetDelegates(() =>
        {
            transition_SearchToPeaceful.trollFloat = UnityEngine.Random.Range(10f, 20f);
        }, () =>
        {
            // Returns after 10–20 s of searching with no detection for 5 s, or after the player
            // has not been huntable for 3 s.
            return ((state_Search.GetTimeInState() > transition_SearchToPeaceful.trollFloat && troll.detectionLevel1.TimeSinceTrue > 5f) || troll.playerIsHuntable.TimeSinceTrue > 3f);
        });
		
        TrollTransition transition_TravelToWander = new TrollTransition(centralFSM, state_Travel, loiterG, false, troll);
        transition_TravelToWander.SetDelegates(null, () =>
        {
            // Travel ends once the troll has stopped and 5 s have passed. sleepAfterTravel selects
            // this rule or the sit rule below.
            return (!troll.IsWalking.IsTrue && state_Travel.GetTimeInState() >= 5f && !troll.sleepAfterTravel);
        });

        TrollTransition transition_TravelToSit = new TrollTransition(centralFSM, state_Travel, state_LoiterSit, false, troll);
        transition_TravelToSit.SetDelegates(null, () =>
        {
            return (!troll.IsWalking.IsTrue && state_Travel.GetTimeInState() >= 5f && troll.sleepAfterTravel);
        });
		
		//=========================================================
		
		
		return centralFSM;
	}

}
