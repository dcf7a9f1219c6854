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

    /// <summary>
    /// The slot an upgrade reply belongs to, or -1. Item IDs are iFirstID + slot * 100 + level, so
    /// the slot comes from the ID itself and a reply still applies after the selection moved; it
    /// counts only as that slot's next level.
    /// </summary>
    protected static int GetReplySlot(int iModel, int iFirstID, int[] iLvs)
    {
        if (null == iLvs || iModel < iFirstID)
            return -1;
        int iSlot = (iModel - iFirstID) / 100;
        if (iLvs.Length <= iSlot || iFirstID + iSlot * 100 + iLvs[iSlot] + 1 != iModel)
            return -1;
        return iSlot;
    }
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
