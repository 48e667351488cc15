/*
 * Placement choice along each axis. Center comes last in each enum, so it has the value 2 in all
 * three.
 */
using UnityEngine;

public enum VertexX
{
	Left,
	Right,
	Center
}

public enum VertexY
{
	Top,
	Bottom,
	Center
}

public enum VertexZ
{
	Front,
	Back,
	Center
}
