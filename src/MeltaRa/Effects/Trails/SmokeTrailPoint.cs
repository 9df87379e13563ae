using UnityEngine;
namespace MeltaRa.Effects.Trails
{
	public class SmokeTrailPoint : PCTrailPoint
	{
        public Vector3 RandomVec;//标记轨迹点不同的随机速度
		public override void Update( float deltaTime )
		{
			base.Update( deltaTime );

			// RandomVec is a per-second velocity, applied after the base update.
			Position += RandomVec * deltaTime; //Random movement of trail points
        }
	}
}
