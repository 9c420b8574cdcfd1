using System.Reflection;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    private static T Get<T>(object target, string field)
    {
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    private static Player StartGame()
    {
        Scenes.Register();
        Engine.Load("Game");
        return Object.FindObjectOfType<Player>();
    }

    [Fact]
    public void MoveGoesAtMoveSpeedAndStopsAtTheViewEdgeLessPadding()
    {
        var player = StartGame();
        float x = player.transform.position.x;
        player.gameObject.SendMessage("OnMove", new InputValue(new Vector2(-1, 0)));
        Engine.Run(0.1f);
        Assert.Equal(x - Get<float>(player, "moveSpeed") * 0.1f, player.transform.position.x, 3);
        Engine.Run(2);
        Assert.Equal(-4.5f + Get<float>(player, "leftPadding"), player.transform.position.x, 3);
    }
}
