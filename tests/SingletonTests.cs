/*
 * Checks the two singleton bases through three empty subclasses. The scene singleton is found once
 * it is built, and a second copy is destroyed on the next frame. The lazy one is created on first
 * access and survives a scene load. QuittingOne is used only by the quitting test, where it must
 * read as null after the app quits.
 */
using StandIn;
using UnityEngine;
using WelsaLor.UtilityKit;
using Xunit;

public class SingletonTests : World
{
    public class SceneSingleton : SingletonBehaviour<SceneSingleton> { }
    public class LazyOne : LazySingletonBehaviour<LazyOne> { }
    public class QuittingOne : LazySingletonBehaviour<QuittingOne> { }

    [Fact]
    public void J30_singletons_are_found_created_and_deduplicated()
    {
        Assert.Null(SceneSingleton.Instance);
        SceneSingleton first = null;
        Engine.Build(() => first = Add<SceneSingleton>("First"));
        Assert.Same(first, SceneSingleton.Instance);
        SceneSingleton copy = Add<SceneSingleton>("Copy");
        Engine.Frame();
        // == uses Unity's destroyed-object check; the managed reference itself is still set after
        // destruction.
        Assert.True(copy == null);

        LazyOne lazy = LazyOne.Instance;
        Assert.NotNull(lazy);
        Assert.Same(lazy, LazyOne.Instance);
        Engine.RegisterScene("Other", () => { });
        Engine.LoadSceneNow("Other");
        Assert.True(first == null);
        Assert.Same(lazy, LazyOne.Instance);
    }

    [Fact]
    public void Lazy_singleton_is_null_after_quitting()
    {
        Assert.NotNull(QuittingOne.Instance);
        Engine.QuitApp();
        Assert.Null(QuittingOne.Instance);
    }
}
