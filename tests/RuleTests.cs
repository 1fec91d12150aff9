using UnityEngine;
using Xunit;

// The engine stand-in keeps one world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class RuleTests
{
    [Fact]
    public void ScreenShakeIsZeroAtRestAndTraumaIsCappedAtOneThenDecays()
    {
        ScreenShaker shaker = new GameObject("Rig").AddComponent<ScreenShaker>();
        Assert.Equal(Vector3.zero, shaker.FinalPositionalShake);
        Engine.Frame();
        Assert.Equal(Vector3.zero, shaker.FinalPositionalShake);
        Assert.Equal(0, Quaternion.Angle(Quaternion.identity, shaker.FinalRotationShake), 3);

        shaker.AddTrauma(10);
        Engine.Frame();
        Assert.NotEqual(0, shaker.FinalPositionalShake.magnitude);
        Assert.NotEqual(0, Quaternion.Angle(Quaternion.identity, shaker.FinalRotationShake));

        // Capped at 1, the trauma is gone after a second; 10 would still shake.
        for (int i = 0; i < 55; i++)
            Engine.Frame();
        Assert.Equal(0, shaker.FinalPositionalShake.magnitude);
        Object.Destroy(shaker.gameObject);
    }

    [Theory]
    [InlineData(0, 1, 0, 90)]
    [InlineData(1, 1, 0, 30)]
    public void PointOnSphereCapIsAUnitVectorWithinTheAngleOfTheDirection(float x, float y, float z, float angle)
    {
        Vector3 direction = new Vector3(x, y, z).normalized;
        float widest = 0;
        for (int i = 0; i < 1000; i++)
        {
            Vector3 point = Utils.GetPointOnUnitSphereCap(direction, angle);
            Assert.Equal(1, point.magnitude, 3);
            float degrees = Mathf.Acos(Mathf.Clamp(Vector3.Dot(point, direction), -1, 1)) * Mathf.Rad2Deg;
            Assert.True(degrees <= angle + 0.01f, $"{point} is {degrees} degrees from {direction}");
            widest = Mathf.Max(widest, degrees);
        }
        // The points spread over the cap and don't all sit on its axis.
        Assert.True(widest > angle * 0.8f);
    }
}
