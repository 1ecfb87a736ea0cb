/*
 * Marks this locator active when the most recently activated teleporter is in its serialized list,
 * and draws those links in the editor. It hears the static Teleporter.OnActivated event only while
 * enabled, and isActive changes nowhere else.
 */
using UnityEngine;

public class AdObjectLocator : Locator
{
    [SerializeField] private Teleporter[] m_teleporters;

    // Use this for initialization
    public void Awake () 
    { 
        
    }
    
    // Object's OnEnable is called when it becomes enabled and active.
    public void OnEnable ()
    {
        // Subscribing in OnEnable and removing in OnDisable keeps disabled locators from reacting,
        // and keeps the static event from holding on to them.
        Teleporter.OnActivated += OnTeleporterActivated;
    }
    
    // Object's OnDisable is called when it becomes disabled or inactive.
    public void OnDisable ()
    {
        Teleporter.OnActivated -= OnTeleporterActivated;
    }

    // Properties.
    public bool isActive
    {
        get; private set;
    }

    private void OnTeleporterActivated(Teleporter teleporter)
    {
        // Reset first, so isActive reflects only the latest activation; a null teleporter or an
        // empty list leaves it false.
        isActive = false;

        if(teleporter != null)
        {
            if(m_teleporters != null && m_teleporters.Length > 0)
            {
                for(int i = 0; i < m_teleporters.Length; ++i)
                {
                    if(m_teleporters[i] == teleporter)
                    {
                        isActive = true;
                        break;
                    }
                }
            }
        }
    }

    public override void OnDrawGizmosSelected()
    {
        // Full m_color when active, halfway to black otherwise, with a line to each assigned
        // teleporter.
        Gizmos.color = isActive ? m_color : Color.Lerp(m_color, Color.black, 0.5f);
        Gizmos.DrawSphere(transform.position, 0.25f);

        if(m_teleporters != null && m_teleporters.Length > 0)
        {
            for(int i = 0; i < m_teleporters.Length; ++i)
            {
                if(m_teleporters[i] != null)
                {
                    Gizmos.DrawLine(transform.position, m_teleporters[i].transform.position);
                }
            }
        }
    }
}
