/// <summary>
/// Base for upgrade pages; each input hook defaults to doing nothing, so subclasses override only
/// what they handle.
/// </summary>
public class PartUpgrade
{
    private bool m_bConfirm = false;

    public PartUpgrade()
    { }
    public virtual void onRUp()
    { }
    public virtual void onDisable()
    { }
    public virtual void onRRight()
    { }
    public virtual void onRLeft()
    { }
    public virtual void onLUp()
    { }
    public virtual void onLDown()
    { }
    public virtual void onLRight()
    { }
    public virtual void onLLeft()
    { }
    public virtual void GetProp(int iID)
    { }
    public virtual void resetModel()
    { }
    public virtual void onEnable()
    { }
    public virtual void draw()
    { }
    public virtual void Destroy()
    { }
    public virtual int CurrentItem
    {
        get
        {
            return 0;
        }
        set
        { }
    }
    public virtual void ansAlert(bool bAns)
    {
        
    }

    /// <summary>
    /// Set while a confirm dialog from this page is open; subclasses use it to ignore input.
    /// </summary>
    public virtual bool onConfirm
    {
        get
        {
            return m_bConfirm;
        }
        set
        {
            m_bConfirm = value;
        }
    }

}
