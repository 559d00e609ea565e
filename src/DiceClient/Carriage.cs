/*
 * Groups pawns, possibly owned by several players, that share a board node into one stack under a
 * server carriage index. Three constructors build it from a dice-move start, a separation message
 * or a full carriage snapshot. Combine merges another carriage in, AddPawn adds one pawn, and
 * Separate shrinks it back to the leader. ChangeMainPawn swaps which member is shown and
 * RestoreMainPawn brings the leader back, each re-evaluating buff effects so they appear on the
 * shown pawn. The player and pawn sets back the iterators, counts and UnderAttack.
 */
using UnityEngine;
using System.Collections.Generic;

namespace DiceClient
{
	public class Carriage
	{
		public sbyte Index { get; private set; }
		public sbyte NodeId { get; private set; }

		public sbyte DiceNumber { get; private set; }

		/// <summary>
		/// MainPawn is the member currently shown on the board; OriginMainPawn is the leader that
		/// RestoreMainPawn brings back after ChangeMainPawn.
		/// </summary>
		public Player MainPlayer { get; private set; }
		public Pawn MainPawn { get; private set; }
		public Pawn OriginMainPawn { get; private set; }

		HashSet<Player> setPlayer = null;
		HashSet<Pawn> setPawn = null;
		
		public Carriage(sOnGAMoveDiceStart onGACarrigeMoveDiceStart)
		{
			Index = onGACarrigeMoveDiceStart.carriageIndex;
			NodeId = onGACarrigeMoveDiceStart.nodeId;
			DiceNumber = onGACarrigeMoveDiceStart.diceNumber;

			Player player = BasePlayScene.Instance.GetPlayerBySlot(onGACarrigeMoveDiceStart.playerSlot);
			// An unknown player slot ends construction with MainPlayer, MainPawn and both sets
			// null; an unknown pawn leaves only the pawn set null.
			if (player == null)
				return;

			MainPlayer = player;

			setPlayer = new HashSet<Player>();
			setPlayer.Add(player);

			Pawn pawn = player.GetPawn(onGACarrigeMoveDiceStart.pawnSlot);
			if (pawn == null)
				return;

			pawn.SetCarriage(this);
			MainPawn = pawn;
			OriginMainPawn = MainPawn;

			setPawn = new HashSet<Pawn>();
			setPawn.Add(pawn);
		}

		public Carriage(sOnGAMoveSeparate onGACarrigeMoveSeparate)
		{
			Index = onGACarrigeMoveSeparate.carriageIndex;
			NodeId = onGACarrigeMoveSeparate.nodeId;
			DiceNumber = 0;

			Player player = BasePlayScene.Instance.GetPlayerBySlot(onGACarrigeMoveSeparate.playerSlot);
			if (player == null)
				return;

			MainPlayer = player;

			setPlayer = new HashSet<Player>();
			setPlayer.Add(player);

			Pawn pawn = player.GetPawn(onGACarrigeMoveSeparate.pawnSlot);
			if (pawn == null)
				return;

			pawn.SetCarriage(this);
			MainPawn = pawn;
			OriginMainPawn = MainPawn;

			setPawn = new HashSet<Pawn>();
			setPawn.Add(pawn);

			// A carriage made by a split starts as a single solo pawn with dice number 0.
			pawn.SetAsSolo();
		}

		public Carriage(sCarriageInfo carriageInfo)
		{
			Index = carriageInfo.index;
			NodeId = carriageInfo.nodeId;
			DiceNumber = 0;
			MainPlayer = null;
			MainPawn = null;
			OriginMainPawn = null;

			setPlayer = new HashSet<Player>();
			setPawn = new HashSet<Pawn>();

			// The first pawn info whose player resolves supplies MainPlayer; the first resolved
			// pawn becomes the leader, and only it is activated, placed and given the snapshot's
			// buffs.
			for (int i = 0; i < carriageInfo.pawnInfos.Length; ++i)
			{
				Player player = BasePlayScene.Instance.GetPlayerBySlot(carriageInfo.pawnInfos[i].playerSlot);
				if (player == null)
					continue;

				if (MainPlayer == null)
					MainPlayer = player;

				setPlayer.Add(player);

				Pawn pawn = player.GetPawn(carriageInfo.pawnInfos[i].pawnIndex);
				if (pawn == null)
					return;

				if (MainPawn == null)
				{
					MainPawn = pawn;
					OriginMainPawn = MainPawn;

					pawn.Active(true, true);
					// The pawn is placed only when the node id is not negative.
					if (NodeId > -1)
						pawn.SetPositionData(NodeId);

					pawn.SetStealth(carriageInfo.bufs[0]);
					pawn.SetNoMovement(carriageInfo.bufs[1], null);
					pawn.SetDefenceACS(carriageInfo.bufs[2]);
					pawn.SetDefenceAttack(carriageInfo.bufs[3]);
				}

				pawn.SetCarriage(this);
				setPawn.Add(pawn);
			}

			// With several pawn infos every member, the leader included, is first marked child,
			// then the leader is re-marked parent; e.g. three pawns each get SetFlagCount(3).
			if (carriageInfo.pawnInfos.Length > 1)
			{
				foreach (var pawn in setPawn)
					pawn.SetAsChild(this);

				MainPawn.SetAsParent();
				OriginMainPawn = MainPawn;

				MainPlayer.SelectPawn(MainPlayer, MainPawn.Index, false);

				foreach (var pawn in setPawn)
					pawn.SetFlagCount(setPawn.Count);
			}
		}

		public void Update(sOnGAMoveDice onGAMoveDice)
		{
			DiceNumber = onGAMoveDice.diceNumber;
			NodeId = onGAMoveDice.nodeId;
		}

		public void Combine(Carriage carriage)
		{
			var playerIter = carriage.GetPlayerIterator();
			while (playerIter.MoveNext())
				setPlayer.Add(playerIter.Current);

			// Merged buffs keep the largest remaining defence, avoidance and stealth counts,
			// including the leader's own.
			int remainDefenceTurn = MainPawn.RemainDefenceACSTurn;
			int remainAvoidanceTurn = MainPawn.DefenceAttackCount; // 방어회피
			int remainStealthTurn = MainPawn.Stealth ? MainPawn.RemainStealthTurn : 0;

			var pawnIter = carriage.GetPawnIterator();
			while (pawnIter.MoveNext())
			{
				pawnIter.Current.SetAsChild(this);
				setPawn.Add(pawnIter.Current);

				// Example: leader defence 2 and absorbed pawns at 0 and 3 give remainDefenceTurn
				// 3, which is then set on the leader.
				if (pawnIter.Current.RemainDefenceACSTurn > 0 && pawnIter.Current.RemainDefenceACSTurn > remainDefenceTurn)
					remainDefenceTurn = pawnIter.Current.RemainDefenceACSTurn;

				if (pawnIter.Current.DefenceAttackCount > 0 && pawnIter.Current.DefenceAttackCount > remainAvoidanceTurn)
					remainAvoidanceTurn = pawnIter.Current.DefenceAttackCount;

				if (pawnIter.Current.Stealth && pawnIter.Current.RemainStealthTurn > 0 && pawnIter.Current.RemainStealthTurn > remainStealthTurn)
					remainStealthTurn = pawnIter.Current.RemainStealthTurn;
			}

			if (remainDefenceTurn > 0)
				MainPawn.SetDefenceACS(remainDefenceTurn);

			if (remainAvoidanceTurn > 0)
				MainPawn.SetDefenceAttack(remainAvoidanceTurn);

			// SetStealth divides a server count by the player count, so the leader's own stealth
			// is not set again.
			if (remainStealthTurn > 0 && !(MainPawn.Stealth && remainStealthTurn == MainPawn.RemainStealthTurn))
				MainPawn.SetStealth(remainStealthTurn);

			// The leader is re-marked parent after the incoming pawns became children, and its
			// owner reselects it.
			MainPawn.SetAsParent();
			OriginMainPawn = MainPawn;

			MainPlayer.SelectPawn(MainPlayer, MainPawn.Index, false);
			MainPlayer.HideMovableNode();

			pawnIter = setPawn.GetEnumerator();
			while (pawnIter.MoveNext())
			{
				pawnIter.Current.SetFlagCount(setPawn.Count);

				// No-movement is ended for members whose state is Child.
				if (pawnIter.Current.CombineState == Pawn.eCombineState.Child)
					pawnIter.Current.EndNoMovement();

				// If the player's succeeded attack pawn was absorbed, it is redirected to the
				// leader.
				if (MainPlayer.succeededAttackPawn != null && MainPlayer.succeededAttackPawn == pawnIter.Current)
					MainPlayer.succeededAttackPawn = MainPawn;
			}
		}

		public void Separate()
		{
			// Keeps only the current MainPawn and its owner; the dropped pawns and players get no
			// call here.
			setPlayer.Clear();
			setPlayer.Add(MainPawn.Owner);
			MainPlayer = MainPawn.Owner;

			setPawn.Clear();
			setPawn.Add(MainPawn);
			MainPawn.SetAsSolo();
		}

		public void AddPawn(Pawn parentPawn, Pawn pawn)
		{
			pawn.SetAsChild(this);
			setPawn.Add(pawn);
			parentPawn.SetAsParent();

			var pawnIter = setPawn.GetEnumerator();
			while (pawnIter.MoveNext())
			{
				pawnIter.Current.SetFlagCount(setPawn.Count);
			}
		}

		public void UnderAttack()
		{
			// Every member player's current pawn is reset and BackToRoot is called on every member
			// pawn.
			var playerIter = setPlayer.GetEnumerator();
			while (playerIter.MoveNext())
				playerIter.Current.ResetCurrentPawn();

			var pawnIter = setPawn.GetEnumerator();
			while (pawnIter.MoveNext())
				pawnIter.Current.BackToRoot();
		}

		/// <summary>
		/// Returns the HashSet struct enumerator; the set must not change while it is in use, since
		/// the enumerator then throws.
		/// </summary>
		public HashSet<Player>.Enumerator GetPlayerIterator()
		{
			return setPlayer.GetEnumerator();
		}

		public HashSet<Pawn>.Enumerator GetPawnIterator()
		{
			return setPawn.GetEnumerator();
		}

		public int GetPawnCount()
		{
			return setPawn.Count;
		}

		/// <summary>
		/// Turns the defence effect off on every member, then plays it on MainPawn alone if any
		/// member still has defence turns, so the effect follows the shown pawn.
		/// </summary>
		void CheckEffDefence()
		{
			bool applied = false;
			var pawnIter = setPawn.GetEnumerator();
			while (pawnIter.MoveNext())
			{
				pawnIter.Current.EndEffDefence();

				if (pawnIter.Current.RemainDefenceACSTurn > 0)
					applied = true;
			}

			if (applied)
				MainPawn.PlayEffDefence();
		}

		void CheckEffDefenceAttack()
		{
			bool applied = false;
			var pawnIter = setPawn.GetEnumerator();
			while (pawnIter.MoveNext())
			{
				pawnIter.Current.EndEffDodge();

				if (pawnIter.Current.DefenceAttackCount > 0)
					applied = true;
			}

			if (applied)
				MainPawn.PlayEffDodge();
		}

		void CheckEffStealth()
		{
			bool applied = false;
			var pawnIter = setPawn.GetEnumerator();
			while (pawnIter.MoveNext())
			{
				pawnIter.Current.PlayStealthEffect(false);

				if (pawnIter.Current.RemainStealthTurn > 0)
					applied = true;
			}

			if (applied)
				MainPawn.PlayStealthEffect(true);
		}

		public void ChangeMainPawn(Pawn changePawn)
		{
			// Ignores the current leader and any pawn outside this carriage.
			if (changePawn == MainPawn)
				return;

			if (!setPawn.Contains(changePawn))
				return;

			// The old shown pawn is deactivated and the new one takes its position data before
			// becoming active.
			MainPawn.Active(false, true);

			changePawn.SetPosition(MainPawn.GetPositionData());
			EffectMgr.Instance.Play("Evade", changePawn.GetCenterPos(), false);

			MainPawn = changePawn;
			MainPawn.Active(true, true);

			CheckEffDefence();
			CheckEffDefenceAttack();
			CheckEffStealth();
		}

		public void RestoreMainPawn()
		{
			if (OriginMainPawn == MainPawn)
				return;

			MainPawn.Active(false, true);

			OriginMainPawn.SetPosition(MainPawn.GetPositionData());
			// The original leader's transparency is cleared as it returns.
			OriginMainPawn.SetTransparent(false);

			EffectMgr.Instance.Play("Evade", OriginMainPawn.GetCenterPos(), false);

			MainPawn = OriginMainPawn;
			MainPawn.Active(true, true);

			CheckEffDefence();
			CheckEffDefenceAttack();
			CheckEffStealth();
		}

		public void EndNoMovement()
		{
			// Clears no-movement on every member by setting it to 0.
			var pawnIter = setPawn.GetEnumerator();
			while (pawnIter.MoveNext())
				pawnIter.Current.SetNoMovement(0, null);
		}
	}
}
