/*
 * Empty Unity PropertyAttribute with no data, usable as a marker on serialized fields.
 */
using UnityEngine;


public class EnumFlagAttribute : PropertyAttribute {
    public EnumFlagAttribute() {
    }
}
