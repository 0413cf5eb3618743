/*
 * Every LateUpdate, edit mode included, writes m_value into the float property named
 * m_property_name on each Renderer found under this object at Awake, inactive ones included.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaterialPropertyFloatAnimationHelper : MonoBehaviour
{
    #region Public
    public string PropertyName
    {
        get
        {
            return m_property_name;
        }
    }
    #endregion
    #region Private
    void LateUpdate()
    {
        for (int i = 0; i < m_renderers.Length; ++i )
        {
            Renderer renderer = m_renderers[i];
            if (renderer == null)
            {
                continue;
            }

            // renderer.material gives each renderer its own copy, so only that renderer changes,
            // whereas sharedMaterial changes the material for everything using it. A renderer
            // without a shared material gets the instance path.
            if (m_use_instance_material || renderer.sharedMaterial == null)
            {
                renderer.material.SetFloat(PropertyName, m_value);
            }
            else
            {
                renderer.sharedMaterial.SetFloat(PropertyName, m_value);
            }
        }
    }
    void Awake()
    {
        m_renderers = GetComponentsInChildren<Renderer>(true);
    }
    #endregion
    #region Serialize Variables
    [SerializeField]
    string m_property_name;

    [SerializeField]
    float m_value;

    [SerializeField]
    bool m_use_instance_material;
    #endregion
    #region Privates
    Renderer[] m_renderers;
    #endregion
}
