/*
 * Board-level logic for a dice board game scene: node lookup, move-target search, highlight and
 * install marks, demining selection, a delayed beginner hint and line attacks over the child Node
 * components. Start caches those nodes and builds the fixed id lines that the line queries read.
 * FindNode fills two shared path lists, one for the straight route and one for the diagonal route,
 * which callers read back with GetNode1Path and GetNode2Path. ShowDeminingNode arms a hint timer
 * that Update fires after five seconds, and HideAllNode can cancel it.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

namespace DiceClient
{

public class Board : MonoSingleton<Board>
{
	// node
	public Node rootNode;
	public Node centerNode;
	public Node endNode;

	/// <summary>
	/// Straight-route path from the last FindNode call, starting with the current node; the
	/// instance is reused, so it is cleared on every call.
	/// </summary>
	private List<Node> listPath1 = new List<Node>();
	/// <summary>
	/// Diagonal or second-parent path from the last FindNode call, also starting with the current
	/// node.
	/// </summary>
	private List<Node> listPath2 = new List<Node>();
	/// <summary>
	/// Each entry is an ordered set of node ids forming one line on the board, filled by MakeLine.
	/// </summary>
	private List<int[]> listLine = new List<int[]>();

	private Node[] allNode;
	public Node[] AllNode { get { return allNode; } }

	public Node emptyNode { get; private set; }
	public bool FindingEmptyNode { get; private set; }


	void Start()
	{
		// Every later query scans this array, so nodes added as children after Start are not seen.
		allNode = GetComponentsInChildren<Node>();
		FindingEmptyNode = false;
		guideTime = 0f;
		guideNode = null;
		uiPlay = null;
		MakeLine();
	}


	/// <summary>
	/// Zero means no hint is pending; otherwise it holds the Time.timeSinceLevelLoad value at which
	/// the hint was armed.
	/// </summary>
	float guideTime = 0f;
	Node guideNode = null;
	/// <summary>
	/// Resolved lazily from the UI manager and then kept for later hint calls.
	/// </summary>
	UIPlay uiPlay = null;
	void Update()
	{
		// Skips all work every frame until ShowDeminingNode arms the hint.
		if (guideTime == 0f) 
		{
			return;
		}
		if (Time.timeSinceLevelLoad - guideTime >= 5f)
		{
			if (uiPlay == null)
			{
				// If the play UI is not current yet, the timer stays armed and the lookup is
				// retried next frame.
				uiPlay = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIPlay>();
				if (uiPlay == null)
				{
					return;
				}
			}

			// Converts the guide node's local position through the orthographic camera to a 2D
			// screen point for the finger. Clearing the time and node afterwards makes the hint
			// fire once per arming.
			uiPlay.ShowFinger(DiceClient.Helper.Get2DPosFrom3DPos(MonoSingleton<PlaySceneMgr>.Instance.orthoCamera, guideNode.transform.localPosition, false));
			guideTime = 0f;
			guideNode = null;
		}
	}


	void MakeLine()
	{
		// Cleared first so a second call does not duplicate lines. Some ids, such as 5, 10, 15 and
		// 20, appear in more than one line.
		listLine.Clear();

		int[] temp;
		temp = new int[] { 1, 2, 3, 4, 5 };
		listLine.Add(temp);
		temp = new int[] { 5, 6, 7, 8, 9, 10 };
		listLine.Add(temp);
		temp = new int[] { 10, 11, 12, 13, 14, 15 };
		listLine.Add(temp);
		temp = new int[] { 15, 16, 17, 18, 19 };
		listLine.Add(temp);
		temp = new int[] { 5, 21, 22, 20, 27, 28, 15 };
		listLine.Add(temp);
		temp = new int[] { 10, 23, 24, 20, 25, 26 };
		listLine.Add(temp);
	}


	public Node GetNodeById(int id)
	{
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null)
			{
				continue;
			}
			if (node.id == id)
			{
				return node;
			}
		}
		return null;
	}


	/// <summary>
	/// Computes up to two landing nodes for a move of diceValue steps from curNode. node1 follows
	/// straightLine links, and node2 starts on the diagonal link when one exists. The visited nodes
	/// are recorded in listPath1 and listPath2.
	/// </summary>
	public void FindNode(int diceValue, Node prevNode, Node curNode, out Node node1, out Node node2)
	{
		node1 = curNode;
		node2 = null;
		listPath1.Clear();
		listPath2.Clear();
		// Because && binds tighter than ||, this reads as (no previous node and value -1), or
		// value 0, or value -2. Each of these returns with no target.
		if (prevNode == null && diceValue == -1 || diceValue == 0 || diceValue == -2)
		{
			node1 = null;
			return;
		}

		listPath1.Add(curNode);
		listPath2.Add(curNode);

		// 되돌아가기
		if (prevNode != null && diceValue == -1)
		{
			// A value of -1 with a previous node moves one step back: node1 is the first parent,
			// and node2 is the second parent when the node has two.
			node1 = curNode.parents[0];
			listPath1.Add(node1);

			if (curNode.parents.Length > 1 && curNode.parents[1] != null)
			{
				node2 = curNode.parents[1];
				listPath2.Add(node2);
			}
			return;
		}

		// 대각선 경로가 있을 경우.
		if (curNode.diagonalLine != null)
		{
			// The diagonal step itself counts as one of the dice steps.
			node2 = curNode.diagonalLine;
			listPath2.Add(node2);
		}

		// 주사위수만큼 말 전진.[]
		for (int i = 0; i < diceValue; i++)
		{
			Node tempNode = node1.straightLine;
			if (node1 != null && tempNode != null && node1 != endNode)
			{
				// A piece that has already moved (prevNode set) does not advance past rootNode. A
				// fresh piece may leave it.
				if (prevNode == null || node1 != rootNode)
				{
					node1 = node1.straightLine;
					listPath1.Add(node1);
				}
			}
			// Node2 moves only diceValue-1 times because the diagonal hop used one step. Example:
			// dice 3 from a node with a diagonal gives the diagonal plus two straight steps for
			// node2 and three straight steps for node1.
			if (i < diceValue - 1 && node2 != null && node2 != endNode)
			{
				if (prevNode != null && node2 == rootNode)
				{
					continue;
				}

				node2 = node2.straightLine;
				listPath2.Add(node2);
			}
		}

		// When both routes reach endNode they are the same target, so only node1 is kept.
		if (node1 != null && node2 != null && node1 == endNode && node2 == endNode)
		{
			node2 = null;
		}
	}


	/// <summary>
	/// Same walk as the other FindNode overload, but it reports only a route that lands exactly on
	/// destNode. Each route stops at its first hit, and a route that never hits it comes back as
	/// null.
	/// </summary>
	public void FindNode(int diceValue, Node destNode, Node prevNode, Node curNode, out Node node1, out Node node2)
	{
		node1 = curNode;
		node2 = null;
		listPath1.Clear();
		listPath2.Clear();
		if (prevNode == null && diceValue == -1 || diceValue == 0 || diceValue == -2)
		{
			node1 = null;
			return;
		}

		listPath1.Add(curNode);
		listPath2.Add(curNode);

		// 되돌아가기
		if (prevNode != null && diceValue == -1)
		{
			node1 = curNode.parents[0];
			listPath1.Add(node1);

			if (curNode.parents.Length > 1 && curNode.parents[1] != null)
			{
				node2 = curNode.parents[1];
				listPath2.Add(node2);
			}
			return;
		}

		bool find1 = false;
		bool find2 = false;
		// 대각선 경로가 있을 경우.
		if (curNode.diagonalLine != null)
		{
			node2 = curNode.diagonalLine;
			listPath2.Add(node2);

			if (node2 == destNode)
			{
				find2 = true;
			}
		}

		// If the diagonal hop itself reaches destNode, the step loop is skipped and only node2 is
		// reported.
		if (find2 == false)
		{
			// 주사위수만큼 말 전진.[]
			for (int i = 0; i < diceValue; i++)
			{
				Node tempNode = node1.straightLine;
				if (node1 != null && tempNode != null && node1 != endNode)
				{
					if (prevNode == null || node1 != rootNode)
					{
						node1 = node1.straightLine;
						listPath1.Add(node1);
						if (node1 == destNode)
						{
							find1 = true;
							// Breaking here also stops node2 from advancing in this round, so
							// listPath2 may be shorter than the dice value.
							break;
						}
					}
				}
				if (i < diceValue - 1 && node2 != null && node2 != endNode)
				{
					if (prevNode != null && node2 == rootNode)
					{
						continue;
					}

					node2 = node2.straightLine;
					listPath2.Add(node2);
					if (node2 == destNode)
					{
						find2 = true;
						break;
					}
				}
			}
		}


		if (node1 != null && node2 != null && node1 == endNode && node2 == endNode)
		{
			node2 = null;
		}
		if (find1 == false)
		{
			node1 = null;
		}
		if (find2 == false)
		{
			node2 = null;
		}
	}

	/// <summary>
	/// Restarts one path list at prevNode: 1 selects the straight path and 2 selects the diagonal
	/// path. Any other value leaves both lists unchanged.
	/// </summary>
	public void SetBack(Node prevNode, int select)
	{
		// main path로 가고 있음 main path 초기화 시켜야 함
		if (select == 1)
		{
			listPath1.Clear();
			listPath1.Add(prevNode);
		}
		// center path로 가고 있음 center path 초기화 시켜야 함
		if (select == 2)
		{
			listPath2.Clear();
			listPath2.Add(prevNode);
		}
	}

	/// <summary>
	/// Rewrites centerNode's outgoing links from the chosen node's center links. This changes the
	/// board graph that later FindNode calls walk.
	/// </summary>
	public void SetCenterPath(Node node)
	{
		//해당 선택된 path에 대해서 center 다시 설정하기
		centerNode.straightLine = node.centerStraightLine;
		centerNode.diagonalLine = node.centerDiagonalLine;
	}

	/// <summary>
	/// Returns the shared list itself, not a copy; the next FindNode call clears and refills it.
	/// </summary>
	public List<Node> GetNode1Path()
	{
		return listPath1;
	}


	public List<Node> GetNode2Path()
	{
		return listPath2;
	}


	public List<Node> GetPossibleToInstallNodes()
	{
		List<Node> list = new List<Node>();
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null)
			{
				continue;
			}
			if (node.IsPossibleToInstall)
			{
				list.Add(node);
			}
		}
		return list;
	}


	public List<Node> GetMineOrSpringNodes()
	{
		List<Node> list = new List<Node>();
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null)
			{
				continue;
			}
			if (node.MineOn || node.SpringOn)
			{
				list.Add(node);
			}
		}
		return list;
	}


	public List<Node> GetPawnNodes()
	{
		List<Node> list = new List<Node>();
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null)
			{
				continue;
			}
			if (node.IsPawnOnNode() && !node.end)
			{
				list.Add(node);
			}
		}
		return list;
	}

	/// <summary>
	/// Reports whether pawn.GetTargetPawn finds targets within range of node. It walks backward
	/// through parents when checkBack is set, otherwise forward through straight and diagonal
	/// links. Each branch walks up to scope-1-n steps; with scope 3 and n 0 that is two steps.
	/// </summary>
	public bool FindNearbyEnemyPawn(Pawn pawn, Node node, int scope, int n, bool checkBack)
	{
		Node[] arrNode = null;
		if (checkBack)
		{
			arrNode = node.parents;
		}
		else
		{
			int nullCount = 0;
			if (node.straightLine != null)
			{
				++nullCount;
			}
			if (node.diagonalLine != null)
			{
				++nullCount;
			}
			arrNode = new Node[nullCount];
			if (node.straightLine != null)
			{
				arrNode[0] = node.straightLine;
			}
			if (node.diagonalLine != null)
			{
				arrNode[1] = node.diagonalLine;
			}
		}

		for (int i = 0; i < arrNode.Length; i++)
		{
			Node childNode = arrNode[i];

			// At a branch point the search recurses with scope+1 and n=j+1. The recursive call
			// then runs scope-1-j steps from that node.
			for (int j = 0; j < scope - 1 - n; j++)
			{
				List<Pawn> list = childNode.GetTargetPawn(pawn);
				if (list != null && list.Count > 0)
				{
					return true;
				}

				if (checkBack)
				{
					if (childNode.parents.Length <= 1)
					{
						childNode = childNode.parents[0];
					}
					else
					{
						//해당 가려고 하는 노드에 대각선 또는 갈림길 패스 확인
						if (FindNearbyEnemyPawn(pawn, childNode, scope + 1, j + 1, checkBack))
						{
							return true;
						}
					}
				}
				else
				{
					if (childNode.diagonalLine == null)
					{
						childNode = childNode.straightLine;
					}
					else
					{
						//해당 가려고 하는 노드에 대각선 또는 갈림길 패스 확인
						if (FindNearbyEnemyPawn(pawn, childNode, scope + 1, j + 1, checkBack))
						{
							return true;
						}
					}
				}
				// The walk does not go past rootNode or a node that picks the center path. It
				// checks that node once and then ends this branch.
				if (childNode == rootNode || childNode.chooseCenterPath)
				{
					list = childNode.GetTargetPawn(pawn);
					if (list != null && list.Count > 0)
					{
						return true;
					}
					break;
				}
			}
		}
		return false;
	}


	public bool ShowInstallNode(Color color)
	{
		// Nodes that currently show a chance card box are keyed by node id and excluded from
		// install marks.
		Dictionary<int, ChanceCardBox> dictShowChanceCardBox = MonoSingleton<BasePlayScene>.Instance.GetShowChanceCardBox();
		bool find = false;
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			// Only empty nodes other than rootNode are eligible.
			if (node == null || node == rootNode || !node.IsEmpty()
				|| dictShowChanceCardBox.ContainsKey(node.id))
			{
				continue;
			}
			find = true;
			node.ShowMark(true, color, true, 0, -1);
		}
		return find;
	}

	public void ShowInstallNode(Color color, int[] emptyNodeIds)
	{
		for (int i = 0; i < emptyNodeIds.Length; i++)
		{
			Node node = GetNodeById(emptyNodeIds[i]);
			if (node == null)
			{
				continue;
			}
			node.ShowMark(true, color, true, 0, -1);
		}
	}


	public bool ShowDeminingNode(Color color)
	{
		bool find = false;
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null || !node.IsObstacleOnNode())
			{
				continue;
			}
			find = true;
			node.ShowFlash(true);

			// For beginners the first obstacle node found becomes the hint target, and the hint
			// time is set only if no hint is already pending.
			if (MonoSingleton<GameMgr>.Instance.IsBeginner)
			{
				if (guideTime == 0f)
				{
					guideTime = Time.timeSinceLevelLoad;
				}
				if (guideNode == null)
				{
					guideNode = node;
				}
			}
		}
		return find;
	}


	private int currentDeminingNodeIndex = -1;
	List<Node> listDeminingNode = new List<Node>();
	/// <summary>
	/// Rebuilds the obstacle-node list and resets the cursor. It must be called before
	/// GetNextDeminingNode, which reads that list.
	/// </summary>
	public int GetDeminingNodeCount()
	{
		currentDeminingNodeIndex = -1;
		listDeminingNode.Clear();
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null || !node.IsObstacleOnNode())
			{
				continue;
			}
			listDeminingNode.Add(node);
		}
		return listDeminingNode.Count;
	}

	/// <summary>
	/// Advances the cursor and wraps to the start. With three nodes, successive calls return
	/// indexes 0, 1, 2 and then 0 again. An empty list returns null.
	/// </summary>
	public Node GetNextDeminingNode()
	{
		currentDeminingNodeIndex++;
		if (currentDeminingNodeIndex >= listDeminingNode.Count)
		{
			currentDeminingNodeIndex = 0;
		}
		if (currentDeminingNodeIndex < 0 || currentDeminingNodeIndex >= listDeminingNode.Count)
		{
			return null;
		}

		Node node = listDeminingNode[currentDeminingNodeIndex];
		return node;
	}



	public void ShowSelectPawnNode(List<Pawn> listActivePawn, bool show, Color color, int depth)
	{
	}


	/// <summary>
	/// Clears every flash and mark. Passing demining=true also hides any finger hint and disarms
	/// the timer.
	/// </summary>
	public void HideAllNode(bool demining = false)
	{
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null)
			{
				continue;
			}
			node.ShowFlash(false);
			node.ShowMark(false, Color.white, false, 0, -1);
		}
		if (demining && guideTime > 0f)
		{
			if (uiPlay == null)
			{
				uiPlay = MonoSingleton<UIMgr>.Instance.GetCurrentUI<UIPlay>();
				if (uiPlay == null)
				{
					return;
				}
			}
			uiPlay.HideFinger();
			guideTime = 0f;
			guideNode = null;
		}
	}


	public void HideInstallNode()
	{
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null || !node.IsPossibleToInstall)
			{
				continue;
			}
			// Passing false as the first argument hides the mark, but the third argument stays
			// true here, unlike in HideAllNode.
			node.ShowMark(false, Color.white, true, 0, -1);
		}
	}


	/// <summary>
	/// Shows a mine on the first node with this id and then clears the install marks. An unknown id
	/// does nothing.
	/// </summary>
	public void InstallMine(int nodeId)
	{
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null || node.id != nodeId)
			{
				continue;
			}

			node.ShowMine(true);
			HideInstallNode();
			return;
		}
	}


	public void InstallSpring(int nodeId)
	{
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null || node.id != nodeId)
			{
				continue;
			}
			node.ShowSpring(true);
			HideInstallNode();
			return;
		}
	}


	public void InstallFlypaper(int nodeId)
	{
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null || node.id != nodeId)
			{
				continue;
			}
			node.ShowFlypaper(true);
			HideInstallNode();
			return;
		}
	}


	public void ResetAllNode()
	{
		for (int i = 0; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null)
			{
				continue;
			}
			node.ResetNode();
		}
	}


	public Vector3 GetStartPos()
	{
		if (rootNode == null)
		{
			return Vector3.zero;
		}
		Vector3 pos = rootNode.transform.position;
		// Uses the shared pawn height instead of the root node's Y so pawns sit on the board
		// surface.
		return new Vector3(pos.x, Constants.PAWN_Y_POS, rootNode.transform.position.z);
	}


	/// <summary>
	/// Counts steps along the initial board links from node until rootNode or a missing link,
	/// taking diagonal links unless withoutDiagonal is set. rootNode itself gives 0, and one step
	/// to root gives 1.
	/// </summary>
	public int GetLengthToEnd(Node node, bool withoutDiagonal = false)
	{
		if (node == rootNode)
		{
			return 0;
		}
		Node checkNode = null;
		if (!withoutDiagonal && node.InitialDiagonalLine != null)
		{
			checkNode = node.InitialDiagonalLine;
		}
		else
		{
			checkNode = node.InitialStraightLine;
		}
		int length = 1;
		while (checkNode != rootNode)
		{
			if (!withoutDiagonal && checkNode.InitialDiagonalLine != null)
			{
				checkNode = checkNode.InitialDiagonalLine;
			}
			else
			{
				checkNode = checkNode.InitialStraightLine;
			}
			if (checkNode == null)
			{
				return length;
			}
			++length;
		}
		return length;
	}


	/// <summary>
	/// Lists the nodes along the initial links, preferring diagonals, from node to rootNode; the
	/// list includes both the start node and rootNode.
	/// </summary>
	public List<Node> GetShortcutPath(Node node)
	{
		List<Node> list = new List<Node>();
		list.Add(node);
		Node checkNode = null;
		if (node.InitialDiagonalLine != null)
		{
			checkNode = node.InitialDiagonalLine;
		}
		else
		{
			checkNode = node.InitialStraightLine;
		}
		list.Add(checkNode);
		while (checkNode != rootNode)
		{
			if (checkNode.InitialDiagonalLine != null)
			{
				checkNode = checkNode.InitialDiagonalLine;
			}
			else
			{
				checkNode = checkNode.InitialStraightLine;
			}
			if (checkNode == null)
			{
				return list;
			}
			list.Add(checkNode);
		}
		return list;
	}


	/// <summary>
	/// Walks the initial links, preferring diagonals, and reports whether rootNode or the end of
	/// links is within OneTimeDiceCount steps. Reaching centerNode on the way returns false in
	/// every branch.
	/// </summary>
	public bool IsToEndOneTime(Node node, int OneTimeDiceCount = 5)
	{
		if (node == rootNode)
		{
			return false;
		}
		Node checkNode = null;
		Node beforeNode = null;
		if (node.InitialDiagonalLine != null)
		{
			checkNode = node.InitialDiagonalLine;
		}
		else
		{
			checkNode = node.InitialStraightLine;
		}
		int length = 1;
		while (checkNode != rootNode)
		{

			if (checkNode == centerNode)
			{
				if (beforeNode != null)
				{
					if (beforeNode.id == 21 || beforeNode.id == 22) // 우상, 우하 노드를 거쳐간 경우
					{
						return false;
					}
					else
					{
						return false;
					}
				}
				return false;
			}
			if (checkNode.InitialDiagonalLine != null)
			{
				checkNode = checkNode.InitialDiagonalLine;
			}
			else
			{
				checkNode = checkNode.InitialStraightLine;
			}
			if (checkNode == null)
			{
				if (length <= OneTimeDiceCount)
				{
					return true;
				}
				return false;
			}
			++length;
			beforeNode = checkNode;
		}
		if (length <= OneTimeDiceCount)
		{
			return true;
		}
		return false;
	}


	/// <summary>
	/// Climbs through first parents from the given node and returns the first node marked
	/// chooseCenterPath. It returns null if rootNode is reached first.
	/// </summary>
	public Node FindChooseCenterNode(int curNodeId)
	{
		Node checkNode = GetNodeById(curNodeId);

		while (checkNode != rootNode)
		{
			if (checkNode.chooseCenterPath)
			{
				return checkNode;
			}
			checkNode = checkNode.parents[0];
		}
		return null;
	}


	/// <summary>
	/// Returns every line that contains nodeId. Node 5, for example, yields three lines.
	/// </summary>
	public List<int[]> GetLine(int nodeId)
	{
		List<int[]> list = new List<int[]>();
		for (int i = 0; i < listLine.Count; i++)
		{
			for (int j = 0; j < listLine[i].Length; j++)
			{
				if (listLine[i][j] == nodeId)
				{
					list.Add(listLine[i]);
					break;
				}
			}
		}
		return list;
	}


	public int[] GetLineByIndex(int index)
	{
		if (index < 0 || index >= listLine.Count)
		{
			return null;
		}
		return listLine[index];
	}


	public bool IsInMyLine(List<int[]> listMyLine, int targetNodeId)
	{
		for (int i = 0; i < listMyLine.Count; i++)
		{
			for (int j = 0; j < listMyLine[i].Length; j++)
			{
				if (listMyLine[i][j] == targetNodeId)
				{
					return true;
				}
			}
		}
		return false;
	}


	/// <summary>
	/// Plays the line effect on every node of every line through the attacker. A node shared by two
	/// of those lines, such as the attacker itself, plays the effect once per line.
	/// </summary>
	public void PlayLineAttack(int attackerNodeId)
	{
		List<int[]> listMyLine = GetLine(attackerNodeId);
		for (int i = 0; i < listMyLine.Count; i++)
		{
			for (int j = 0; j < listMyLine[i].Length; j++)
			{
				Node node = GetNodeById(listMyLine[i][j]);
				if (node == null)
				{
					continue;
				}
				node.PlayLineAttack();
			}
		}
	}


	public void RestoreAllNodeLayer()
	{
		for (int i = 0; i < allNode.Length; i++)
		{
			DiceClient.Helper.SetLayer(allNode[i].gameObject, (int)eLayer.Node, true);
		}
	}


	public bool HasEmptyNode()
	{
		// The scan starts at index 1, so the first node in the array is never checked. End nodes
		// are also skipped.
		for (int i = 1; i < allNode.Length; i++)
		{
			Node node = allNode[i];
			if (node == null || node.end || !node.IsEmpty())
			{
				continue;
			}
			return true;
		}
		return false;
	}
}

}
