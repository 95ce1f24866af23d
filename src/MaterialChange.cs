/*
 * Serializable pair of a material and a texture that can be edited in the inspector.
 */
using DG.Tweening;
using UnityEngine;

[System.Serializable]
public class MaterialChange

{
	public Material material;
	public Texture texture;
}
