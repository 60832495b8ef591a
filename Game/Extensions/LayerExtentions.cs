/*
 * True when the layer's bit is already set in the mask.
 */
using UnityEngine;

public static class LayerExtentions
{
    public static bool LayerInMask(this LayerMask mask, int layer)
    {
        return mask == (mask | (1 << layer));
    }
}
