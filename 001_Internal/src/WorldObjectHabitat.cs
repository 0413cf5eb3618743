/*
 * Holds a habitat's authored configuration: its habitat and lineage types, the attach point for
 * the grand opening, and Bezier paths indexed by socket.
 */
using UnityEngine;

public class WorldObjectHabitat : WorldObjectBase
{
    #region Constructors
    public WorldObjectHabitat() {}
    #endregion

    #region Properties
    public Transform AttachPointGrandOpening
    {
        get { return m_attach_point_grand_opening; }
    }

    public HabitatType HabitatType { get { return m_habitat_type; } }
    public LineageType LineageType { get { return m_lineage_type; } }
    #endregion

    #region Fields
    [HideInInspector, SerializeField] private BezierPath[] m_bezier_paths;
    [SerializeField] private Transform m_attach_point_grand_opening = null;
    [SerializeField] private LineageType m_lineage_type =
                         global::LineageType.Invalid;
    [SerializeField] private HabitatType m_habitat_type =
                         global::HabitatType.Invalid;
    #endregion
    
    #region Methods
    /// <summary>
    /// The socket is used as an index into m_bezier_paths through value_or_default.
    /// </summary>
    public BezierPath get_path(int socket)
    {
        return m_bezier_paths.value_or_default(socket);
    }
    #endregion
}
