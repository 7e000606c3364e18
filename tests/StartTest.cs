/*
 * Checks the scene as it first loads: 169 tiles, darkness by distance from the gate on (7,7), one
 * gate and a town, and the fox on a claimed (6,6).
 */
using System;
using UnityEngine;
using Xunit;

public class StartTest : Play
{
    [Fact]
    public void WorldIs13By13WithDarknessGrowingFromTheGate()
    {
        Assert.Equal(169, Count("Tile(Clone)"));
        Func<int, int> darkness = d => d > 4 ? 3 : d > 3 ? 2 : d > 2 ? 1 : 0; //by the distance to the gate, give or take a tile
        for (int x = 0; x < 13; x++)
            for (int y = 0; y < 13; y++)
            {
                // The Manhattan distance to the gate. For (6,6), d = 2, so its harmony must lie in
                // darkness(1)..darkness(3), which is 0..1.
                int d = Math.Abs(x - 7) + Math.Abs(y - 7);
                Assert.InRange(Land(x, y).harmony, darkness(d - 1), darkness(d + 1));
            }
        Assert.Equal("gate", Land(7, 7).structure);
        Assert.Equal(1, Count("GateSensor(Clone)"));
        Assert.Contains(Lands(), t => t.structure == "town");
        Assert.Equal(new[] { 6, 6 }, fox.coords);
        Assert.Equal(6, fox.transform.position.x);
        Assert.True(Land(6, 6).claimed);
    }
}
