using System;
using UnityEngine;

/// <summary>
/// A class used to auto validate and cleanup the data used <see cref="CoroutineBehaviour"/> and <see cref="MonoBehaviour"/> classes.
/// </summary>
public class ValidationBehavior : CoroutineBehaviour
{
    /// <summary>
    /// A <see cref="Boolean"/> that represents whether or not this class is validated.
    /// </summary>
    [HideInInspector]
    [SerializeField]
    bool m_is_validated;

    /// <summary>
    /// A reference to the <see cref="Type"/> of this <see cref="ValidationBehavior"/> class.
    /// </summary>
    Type m_type;

    //
    // Properties
    //
    /// <summary>
    /// Returns the name of the type of this <see cref="ValidationBehavior"/>.
    /// <para>
    /// This method outputs the name of the derived class of this instance.
    /// </para>
    /// </summary>
    public string ClassName
    {
        // The type is looked up once and cached in m_type. It is not serialized, so it is looked
        // up again after a reload.
        get
        {
            if (m_type == null)
            {
                m_type = GetType();
            }

            // The name comes from StringCache so repeated reads do not allocate a new string.
            return StringCache.get_string(m_type);
        }
    }

    /// <summary>
    /// Returns whether this <see cref="ValidationBehavior"/> has a custom name.
    /// </summary>
    public virtual bool IsCustomNamed
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Returns whether this <see cref="ValidationBehavior"/> has been validated.
    /// </summary>
    public bool IsValidated
    {
        get
        {
            // This is serialized but hidden in the Inspector, so it is kept on the asset or
            // instance rather than recomputed.
            return m_is_validated;
        }
    }

    /// <summary>
    /// Returns a cached instance of the derived <see cref="Type"/> of this <see cref="ValidationBehavior"/>.
    /// <para>
    /// Used for faster lookups with <see cref="Dictionary{Type, T}"/>.
    /// </para>
    /// </summary>
    public Type Type
    {
        get
        {
            if (m_type == null)
            {
                m_type = GetType();
            }

            return m_type;
        }
    }

    //
    // Initializers
    //
    /// <summary>
    /// Handles custom initialization logic.
    /// </summary>
    protected virtual void Awake() { }
}
