using UnityEngine;

public class MathHelper
{
	public static class MathDegree
	{
		// x 축 기준 각도 (도, 반시계)
		public static float Vector2ToDegree(Vector2 _vDir)
		{
			return Mathf.Atan2(_vDir.y, _vDir.x) * Mathf.Rad2Deg;
		}
	}

	public static class MathVector2
	{
		// 2차 베지어 곡선
		public static Vector2 BezierCurve(float _fT, Vector2 _vStart, Vector2 _vControl, Vector2 _vEnd)
		{
			float fU = 1f - _fT;
			return fU * fU * _vStart + 2f * fU * _fT * _vControl + _fT * _fT * _vEnd;
		}
	}
}
