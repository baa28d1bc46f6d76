/*
 * Serializable per-field records: whether it is bought, and each cell's state and crop by row and
 * column.
 */
using System;

[Serializable]
public class FieldInformation
{
    public string fieldName;
    public bool bought;
    public FieldCellInfo[,] cells;
}

[Serializable]
public class FieldCellInfo
{
    public FieldState state;
    public Agriculture agriculture;
}
