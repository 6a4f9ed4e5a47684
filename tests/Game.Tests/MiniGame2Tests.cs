using System;
using System.Collections.Generic;
using System.Linq;
using ALSATO;
using ELRENOR;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class MiniGame2Tests : PlayerTest
    {
        public MiniGame2Tests()
        {
            Player.LoadScene(1);
            Player.Frame();
        }

        static Vector2 At(string path) => Player.Find(path).transform.position;

        [Fact]
        public void SimpleGame_SwipeThenCircle_PlayedWithDrags()
        {
            var game = Resources.Load<SimpleGame>("SimpleGames/SwipeThenCircle");
            var finished = new List<SimpleGame>();
            GameEventSystem.Events.simpleGameFinished.AddListener(g => finished.Add(g), this);
            game.Play(new CustomerSimpleGameDataProvider(null));
            Player.Frame();
            Console.WriteLine(Player.Show());
            Vector2 c = At("SwipeGesture(Clone)/Cursor");
            Player.Drag("SwipeGesture(Clone)/Cursor", c + new Vector2(600, 0));
            Player.Wait(0.5f);
            Console.WriteLine(Player.Show());
            Assert.Null(Player.Find("SwipeGesture(Clone)"));
            Vector2 center = At("CircleGesture(Clone)");
            var points = Enumerable.Range(1, 13).Select(i => center + 200 * new Vector2(Mathf.Cos(i * Mathf.PI / 6), Mathf.Sin(i * Mathf.PI / 6))).ToArray();
            Player.Drag("CircleGesture(Clone)/Cursor", points);
            Player.Wait(0.5f);
            Assert.Equal(new[] { game }, finished);
        }
    }
}
