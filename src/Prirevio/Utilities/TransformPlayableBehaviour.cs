/*
 * Reparents the bound Transform and a list of child Transforms on the first processed frame: the
 * bound object moves under Parent when SetParent is on and Parent is set, and each non-null listed
 * child moves under the bound object. Before changing anything it records the bound object's old
 * parent and each child's old parent. When ResetOnPause is on, pausing restores those parents and
 * clears the executed flag, so the next frame applies the changes again. Without it the changes
 * happen once.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;

namespace Prirevio.Utilities
{
    public class TransformPlayableBehaviour : PlayableBehaviour
    {
        private bool m_SetParent;
        public bool SetParent { get { return this.m_SetParent; } set { this.m_SetParent = value; } }

        private Transform m_Parent;
        public Transform Parent { get { return this.m_Parent; } set { this.m_Parent = value; } }
        
        /// <summary>
        /// Old parent of the bound Transform, captured only when SetParent is on.
        /// </summary>
        private Transform m_DefaultParent;

        private List<Transform> m_Children;
        public List<Transform> Children { get { return this.m_Children; } set { this.m_Children = value; } }
        
        /// <summary>
        /// Old parent of each child, stored at the child's index in Children, with null for missing
        /// children so the two lists line up.
        /// </summary>
        private List<Transform> m_DefaultChildrenParents;
        
        private bool m_ResetOnPause;
        public bool ResetOnPause { get { return this.m_ResetOnPause; } set { this.m_ResetOnPause = value; } }

        private bool m_HasExecuted = false;
        private Transform m_Transform;

        public override void ProcessFrame(Playable playable, FrameData info, object playerData)
        {
            m_Transform = playerData as Transform;

            if (m_Transform == null)
            {
                return;
            }

            if (!m_HasExecuted)
            {
                m_DefaultParent = null;

                if (m_SetParent)
                {
                    m_DefaultParent = m_Transform.parent;
                }

                if (m_DefaultChildrenParents == null)
                {
                    m_DefaultChildrenParents = new List<Transform>();
                }

                // Cleared before refilling, so a rerun after a reset does not append to the
                // previous capture.
                m_DefaultChildrenParents.Clear();
                if (m_Children != null && m_Children.Count > 0)
                {
                    foreach (Transform child in m_Children)
                    {
                        Transform parent = null;
                        if (child != null)
                        {
                            parent = child.parent;
                        }
                        m_DefaultChildrenParents.Add(parent);
                    }
                }

                // Parent is applied only when SetParent is on, the same case in which the old
                // parent is kept and restored.
                if (m_SetParent && m_Parent != null)
                {
                    // Assigning parent keeps the world position, rotation and scale and changes
                    // only the local values.
                    m_Transform.parent = m_Parent;
                }

                if (m_Children != null && m_Children.Count > 0)
                {
                    foreach (Transform child in m_Children)
                    {
                        if (child != null)
                        {
                            child.parent = m_Transform;
                        }
                    }
                }

                m_HasExecuted = true;
            }
        }

        public override void OnBehaviourPause(Playable playable, FrameData info)
        {
            if (m_ResetOnPause && m_Transform != null && m_HasExecuted)
            {
                if (m_SetParent)
                {
                    // If the object had no parent, the stored null puts it back at the scene root.
                    m_Transform.parent = m_DefaultParent;
                }

                if (m_Children != null && m_Children.Count > 0)
                {
                    // Children and stored parents pair up by index, and only the shorter length is
                    // walked.
                    for (int i = 0; i < Mathf.Min(m_Children.Count, m_DefaultChildrenParents.Count); i++)
                    {
                        Transform child = m_Children[i];
                        Transform parent = m_DefaultChildrenParents[i];
                        if (child != null)
                        {
                            child.parent = parent;
                        }
                    }
                }

                m_HasExecuted = false;
            }
        }
    }
}
