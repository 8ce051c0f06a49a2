// Stand-in for Unity's Transform: a child's world position follows its parent's position, z turn and scale.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parent;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = Vector3.one;

        public int childCount => children.Count;

        public Vector3 position
        {
            get => parent == null ? localPosition : parent.ToWorld(localPosition);
            set => localPosition = parent == null ? value : parent.ToLocal(value);
        }

        // 本节点坐标系中的点 -> 世界坐标
        Vector3 ToWorld(Vector3 point)
        {
            // Only the z Euler angle is applied and x and y are ignored, unlike Unity, which
            // applies the full rotation; ToLocal below does the same.
            double angle = localEulerAngles.z * Math.PI / 180;
            double x = point.x * localScale.x, y = point.y * localScale.y;
            var turned = new Vector3((float)(x * Math.Cos(angle) - y * Math.Sin(angle)) + localPosition.x,
                (float)(x * Math.Sin(angle) + y * Math.Cos(angle)) + localPosition.y, point.z * localScale.z + localPosition.z);
            return parent == null ? turned : parent.ToWorld(turned);
        }

        // 世界坐标 -> 本节点坐标系中的点
        Vector3 ToLocal(Vector3 point)
        {
            if (parent != null)
            {
                point = parent.ToLocal(point);
            }
            double angle = -localEulerAngles.z * Math.PI / 180;
            double x = point.x - localPosition.x, y = point.y - localPosition.y;
            return new Vector3((float)(x * Math.Cos(angle) - y * Math.Sin(angle)) / localScale.x,
                (float)(x * Math.Sin(angle) + y * Math.Cos(angle)) / localScale.y, (point.z - localPosition.z) / localScale.z);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            var world = position;
            if (parent == null)
            {
                Engine.roots.Remove(gameObject);
            }
            else
            {
                parent.children.Remove(this);
            }
            parent = newParent;
            if (parent == null)
            {
                Engine.roots.Add(gameObject);
            }
            else
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string path)
        {
            Transform found = this;
            foreach (var name in path.Split('/'))
            {
                found = found.children.Find(child => child.gameObject.name == name);
                if (found == null)
                {
                    return null;
                }
            }
            return found;
        }
    }
}
