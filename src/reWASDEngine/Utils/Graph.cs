/*
 * Builds a directed graph of values and answers whether one vertex can be reached from another.
 * Graph.AddEdge finds or creates both endpoint vertices by Equals, then links them one way only.
 * PathExist resets every vertex's Tags to -1, then marks each vertex reachable from start by
 * depth-first recursion. Tags is therefore scratch state shared across queries, and each query
 * overwrites it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace reWASDEngine.Utils
{
    internal class Vertex<T>
    {
        T _vertex;
        List<Vertex<T>> _edges;
        /// <summary>
        /// Scratch mark for PathExist: -1 means unvisited; otherwise it holds the depth along the
        /// search path where the vertex was first reached.
        /// </summary>
        public int Tags;

        public T VertexVal { get { return _vertex; } }
        public List<Vertex<T>> Edges { get { return _edges; } }
        public Vertex(T vertex)
        {
            _vertex = vertex;
            _edges = new List<Vertex<T>>();
        }
        public void AddEdge(Vertex<T> vertex)
        {
            // Skipping duplicates keeps each edge listed once, so repeating AddEdge adds nothing.
            if (!_edges.Contains(vertex))
                _edges.Add(vertex);
        }
    }
    internal class Graph<T>
    {
        List<Vertex<T>> _vertexes;

        public Graph()
        {
            _vertexes = new List<Vertex<T>>();
        }
        private Vertex<T> GetVertex(T t)
        {
            var vertex = _vertexes.FirstOrDefault(item => item.VertexVal.Equals(t));
            if (vertex == null)
            {
                vertex = new Vertex<T>(t);
                _vertexes.Add(vertex);
            }
            return vertex;
        }
        public void AddEdge(T t1, T t2)
        {
            var v1 = GetVertex(t1);
            var v2 = GetVertex(t2);

            v1.AddEdge(v2);
        }
        public Vertex<T> FindVertex(T t)
        {
            return _vertexes.FirstOrDefault(item => item.VertexVal.Equals(t));
        }

        void ClearTags()
        {
            _vertexes.ForEach(item => item.Tags = -1);
        }
        void FillPaths(Vertex<T> vertex, int step)
        {
            vertex.Tags = step;
            foreach (var e in vertex.Edges)
            {
                if (e.Tags == -1)
                    FillPaths(e, step + 1);
            }
        }
        public bool PathExist(Vertex<T> start, Vertex<T> finish)
        {
            ClearTags();

            FillPaths(start, 0);

            return finish.Tags != -1;
        }
    }
}
