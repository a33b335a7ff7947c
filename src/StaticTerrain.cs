using System.Collections.Generic;

/// <summary>
/// A graph of T nodes with weighted directed edges, searched by an A* that can run a few steps at a
/// time. The edges belong to the graph, so a graph given another's node list starts with none.
/// </summary>
public class StaticTerrain<T>
{
    public class Node
    {
        public T data_;

        public Node(T data)
        {
            data_ = data;
        }
    }

    private struct Edge
    {
        public int from_;
        public int to_;
        public float weight_;
    }

    /// <summary>
    /// A node reached by the search: toIndex_ is the node, fromIndex_ the node it was reached from
    /// (itself for the start), cost_ the cost of the way so far and estimate_ that cost plus the
    /// weighted heuristic to the end.
    /// </summary>
    public struct ListElement
    {
        public int fromIndex_;
        public int toIndex_;
        public float cost_;
        public float estimate_;
    }

    public enum AStar_Result
    {
        AStar_Result_Succeeded,
        AStar_Result_Waiting,
        AStar_Result_Failed
    }

    public delegate float Heuristic(T a, T b);

    public List<Node> nodes_ = new List<Node>();
    private List<Edge> edges_ = new List<Edge>();

    public int AddNode(ref T data)
    {
        nodes_.Add(new Node(data));
        return nodes_.Count - 1;
    }

    public T GetNode(int index)
    {
        return nodes_[index].data_;
    }

    public void AddEdge(int from, int to, float weight)
    {
        Edge edge = new Edge();
        edge.from_ = from;
        edge.to_ = to;
        edge.weight_ = weight;
        edges_.Add(edge);
    }

    public void RemoveIncomingEdges(int node)
    {
        edges_.RemoveAll(edge => edge.to_ == node);
    }

    public void RemoveOutcomingEdges(int node)
    {
        edges_.RemoveAll(edge => edge.from_ == node);
    }

    /// <summary>
    /// Drops the node and its edges; every later index moves down by one.
    /// </summary>
    public void RemoveNode(int index)
    {
        nodes_.RemoveAt(index);
        edges_.RemoveAll(edge => edge.from_ == index || edge.to_ == index);

        for (int i = 0; i < edges_.Count; i++)
        {
            Edge edge = edges_[i];
            if (edge.from_ > index)
                edge.from_--;
            if (edge.to_ > index)
                edge.to_--;
            edges_[i] = edge;
        }
    }

    /// <summary>
    /// A* from start to end. With restart both lists begin again from the start; without it the
    /// search goes on from where the last call left them. It expands at most maxSteps nodes (0: no
    /// limit) and answers Waiting when they run out before the end is closed.
    /// </summary>
    public AStar_Result ComputeOptimalPath(int start, int end, bool restart, int maxSteps, Heuristic heuristic, float heuristicWeight, ref List<ListElement> closedList, ref List<ListElement> openList)
    {
        if (restart)
        {
            closedList.Clear();
            openList.Clear();

            ListElement first = new ListElement();
            first.fromIndex_ = start;
            first.toIndex_ = start;
            first.estimate_ = heuristic(GetNode(start), GetNode(end)) * heuristicWeight;
            openList.Add(first);
        }

        if (closedList.Exists(element => element.toIndex_ == end))
            return AStar_Result.AStar_Result_Succeeded;

        for (int steps = 0; maxSteps == 0 || steps < maxSteps; steps++)
        {
            if (openList.Count == 0)
                return AStar_Result.AStar_Result_Failed;

            int best = 0;
            for (int i = 1; i < openList.Count; i++)
            {
                if (openList[i].estimate_ < openList[best].estimate_)
                    best = i;
            }

            ListElement current = openList[best];
            openList.RemoveAt(best);
            closedList.Add(current);

            if (current.toIndex_ == end)
                return AStar_Result.AStar_Result_Succeeded;

            foreach (Edge edge in edges_)
            {
                if (edge.from_ != current.toIndex_ || closedList.Exists(element => element.toIndex_ == edge.to_))
                    continue;

                ListElement next = new ListElement();
                next.fromIndex_ = current.toIndex_;
                next.toIndex_ = edge.to_;
                next.cost_ = current.cost_ + edge.weight_;
                next.estimate_ = next.cost_ + heuristic(GetNode(edge.to_), GetNode(end)) * heuristicWeight;

                int open = openList.FindIndex(element => element.toIndex_ == edge.to_);
                if (open < 0)
                    openList.Add(next);
                else if (next.cost_ < openList[open].cost_)
                    openList[open] = next;
            }
        }

        return openList.Count == 0 ? AStar_Result.AStar_Result_Failed : AStar_Result.AStar_Result_Waiting;
    }

    /// <summary>
    /// The nodes of the path found, from the start to the end.
    /// </summary>
    public List<T> RetrieveValidPath(List<ListElement> closedList)
    {
        List<T> path = new List<T>();
        if (closedList.Count == 0)
            return path;

        ListElement current = closedList[closedList.Count - 1];
        path.Add(GetNode(current.toIndex_));

        while (current.fromIndex_ != current.toIndex_)
        {
            int from = current.fromIndex_;
            current = closedList.Find(element => element.toIndex_ == from);
            path.Insert(0, GetNode(current.toIndex_));
        }

        return path;
    }
}
