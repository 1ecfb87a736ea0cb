/*
 * Reports whether a renderer's bounds overlap a camera's view frustum, returning false for a null
 * camera.
 */
using UnityEngine;

public static class RendererExtensions {
	public static bool IsVisibleFrom(this Renderer renderer, Camera camera) {
		if(camera == null)
			return false;

		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
		return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
	}
}
