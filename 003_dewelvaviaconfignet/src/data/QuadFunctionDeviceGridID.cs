namespace de.welvavia.config_net.data
{
    /// <summary>
    /// Categories of a grid: the main group and the group of the linked object.
    /// </summary>
    public enum GridGroupID : int
    {
        General = 1,
        Name = 2
    }

    /// <summary>
    /// Grid rows of a function device, numbered as those of a room device. The device's slot rows
    /// follow from Link on (20 + slot index, see CQuadDevice), so every other row stays below it.
    /// </summary>
    public enum QuadFunctionDeviceGridID : int
    {
        Caption = 10,
        Device = 11,
        Groups = 12,
        DeviceCaption = 13,
        DeviceTemplate = 14,
        DeviceUseTimer = 15,
        DeviceSubTemplate = 16,
        GIPC = 17,
        Link = 20
    }
}
