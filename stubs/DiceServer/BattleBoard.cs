// Stand-in for the game's battle server: its own compact model of the board, made from the lines
// of the client's Board.MakeLine, walked the way the client's Board.FindNode walks it.
//
// Node ids: 0 is the root (start and goal). The outer loop is 1..19 and back to 0 (lines
// 1-5, 5-10, 10-15, 15-19). Two diagonals cross at the center 20: 5-21-22-20-27-28-15 and
// 10-23-24-20-25-26 (and 26 back to 0). Nodes 5 and 10 are the "choose center path" corners:
// a carriage that stops on 5 or 10 (or on 21/22, 23/24) remembers that corner, and the center's
// links follow it: from corner 5 the center runs straight on to 27 and branches to 25; from
// corner 10 it runs straight on to 25 and has no branch. A carriage on the board that reaches the
// root stops there (the goal). The board prefab shipped for the client must hold the same links.
using System.Collections.Generic;

namespace DiceServer
{
    public static class BattleBoard
    {
        public const int Root = 0;
        public const int Center = 20;
        public const int NodeCount = 29;

        /// <summary>
        /// The next node along the straight line; the center's depends on the corner chosen.
        /// </summary>
        public static int Straight(int node, int choose)
        {
            if (node == Center)
            {
                return choose == 5 ? 27 : 25;
            }
            switch (node)
            {
                case 19: return Root;
                case 21: return 22;
                case 22: return Center;
                case 23: return 24;
                case 24: return Center;
                case 25: return 26;
                case 26: return Root;
                case 27: return 28;
                case 28: return 15;
            }
            if (node >= 0 && node < 19)
            {
                return node + 1;
            }
            return -1;
        }

        /// <summary>
        /// The diagonal branch a carriage standing on the node may take, or -1.
        /// </summary>
        public static int Diagonal(int node, int choose)
        {
            if (node == 5)
            {
                return 21;
            }
            if (node == 10)
            {
                return 23;
            }
            if (node == Center && choose == 5)
            {
                return 25;
            }
            return -1;
        }

        /// <summary>
        /// The corner remembered after stopping on a node (the client's StartMove and
        /// FixChooseCenterNode); other nodes keep the old one.
        /// </summary>
        public static int ChooseAfterLanding(int node, int choose)
        {
            if (node == 5 || node == 21 || node == 22)
            {
                return 5;
            }
            if (node == 10 || node == 23 || node == 24)
            {
                return 10;
            }
            return choose;
        }

        /// <summary>
        /// The client's Board.FindNode: where the dice value takes a carriage along the straight
        /// line (node1) and along the diagonal when it stands on a branch (node2); -1 for none.
        /// onBoard is the client's "prevNode != null" (false for a pawn that has not left home).
        /// </summary>
        public static void FindNode(int dice, bool onBoard, int cur, int choose, out int node1, out int node2, List<int> path1, List<int> path2)
        {
            node1 = cur;
            node2 = -1;
            if (path1 != null)
            {
                path1.Clear();
            }
            if (path2 != null)
            {
                path2.Clear();
            }
            if (dice <= 0)
            {
                node1 = -1;
                return;
            }
            int diagonal = Diagonal(cur, choose);
            if (diagonal >= 0)
            {
                node2 = diagonal;
                if (path2 != null)
                {
                    path2.Add(node2);
                }
            }
            for (int i = 0; i < dice; i++)
            {
                int next = Straight(node1, choose);
                if (next >= 0 && (!onBoard || node1 != Root))
                {
                    node1 = next;
                    if (path1 != null)
                    {
                        path1.Add(node1);
                    }
                }
                if (i < dice - 1 && node2 >= 0)
                {
                    if (onBoard && node2 == Root)
                    {
                        continue;
                    }
                    node2 = Straight(node2, choose);
                    if (path2 != null)
                    {
                        path2.Add(node2);
                    }
                }
            }
        }

        /// <summary>
        /// Steps left to the goal by the shortest way (used by the seats the server plays).
        /// </summary>
        public static int Remaining(int node, int choose)
        {
            if (node == Root)
            {
                return 0;
            }
            if (node >= 1 && node <= 5)
            {
                return (5 - node) + 6;
            }
            if (node >= 6 && node <= 10)
            {
                return (10 - node) + 6;
            }
            if (node >= 11 && node <= 19)
            {
                return 20 - node;
            }
            switch (node)
            {
                case 21: return 5;
                case 22: return 4;
                case 23: return 5;
                case 24: return 4;
                case Center: return 3;
                case 25: return 2;
                case 26: return 1;
                case 27: return 7;
                case 28: return 6;
            }
            return 30;
        }

        /// <summary>
        /// Walks steps along the straight line, stopping at the goal (move skills, springs).
        /// </summary>
        public static int Walk(int node, int choose, int steps)
        {
            int cur = node;
            for (int i = 0; i < steps; i++)
            {
                if (cur == Root && i > 0)
                {
                    break;
                }
                int next = Straight(cur, choose);
                if (next < 0)
                {
                    break;
                }
                cur = next;
                if (cur == Root)
                {
                    break;
                }
            }
            return cur;
        }

        /// <summary>
        /// Plain board nodes where an object (chance box, mine, spring) may be put.
        /// </summary>
        public static bool IsPlainNode(int node)
        {
            return node > 0 && node < NodeCount && node != 5 && node != 10 && node != 15 && node != Center;
        }
    }
}
