// Part of the headless Unity engine stand-in: axis-aligned 3D bounding box.
using System;

namespace UnityEngine
{
    public struct Bounds
    {
        private Vector3 m_center;
        private Vector3 m_extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_center = center;
            m_extents = size * 0.5f;
        }

        public Vector3 center { get { return m_center; } }

        // Full edge lengths, twice the extents.
        public Vector3 size { get { return m_extents * 2f; } }

        // Half edge lengths.
        public Vector3 extents { get { return m_extents; } }

        public Vector3 min { get { return m_center - m_extents; } }

        public Vector3 max { get { return m_center + m_extents; } }
    }
}
