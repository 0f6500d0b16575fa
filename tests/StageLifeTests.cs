/*
 * Plays the beach stages and checks their background life and landing effects. Ambient objects are
 * sampled at fixed times after load: stars, boats, sun, clouds, waves and reflections. A jump
 * followed by a crouch checks the stage's footstep sounds and the sand particle colour against the
 * level's gradient. Both tests set the singles game type before the run is created.
 */
using LorreNex.FinalSpike;
using UnityEngine;
using Xunit;

namespace FinalSpike.Tests
{
    public class StageLifeTests
    {
        [Fact]
        public void CloudsBoatsWavesReflectionsSunAndStarsLiveOnTheStage()
        {
            GameManager.CurrentGameType = GameType.VS_SINGLES;
            using var run = new GameRun("MiamiBeachEvening");
            Animator star = GameObject.Find("Star0").GetComponent<Animator>();
            run.Do("wait 0.1");
            // The stars' animator starts off and is switched on within the next two seconds.
            Assert.False(star.enabled);
            Transform spawner = GameObject.Find("CloudSpawner").transform;
            GameObject firstCloud = spawner.GetChild(0).gameObject;
            Transform sail = GameObject.Find("Boat0").transform.Find("Sail");
            Assert.StartsWith("BoatSail", sail.GetComponent<SpriteRenderer>().sprite.name);
            Assert.StartsWith("BoatBody", GameObject.Find("Boat0").transform.Find("Body").GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal(5, GameObject.Find("WaterReflections").transform.childCount);
            float boatY = GameObject.Find("Boat0").transform.localPosition.y;
            run.Do("wait 1.9");
            Assert.True(star.enabled);
            Assert.NotEqual(boatY, GameObject.Find("Boat0").transform.localPosition.y);
            Assert.Equal(10f, GameObject.Find("Sun").transform.eulerAngles.z, 1);
            // The first cloud has drifted more than 10 units right of its spawner.
            Assert.True(firstCloud.transform.position.x > spawner.position.x + 10f);
            Transform waves = GameObject.Find("WaveSpawner").transform;
            Assert.InRange(waves.childCount, 1, 3);
            GameObject wave = waves.GetChild(0).gameObject;
            run.Do("wait 4");
            // Unity's == on a destroyed object returns true, so this shows the wave removed itself
            // within four seconds.
            Assert.True(wave == null);
            run.Do("wait 10");
            Assert.True(firstCloud == null);
            // The first cloud is gone, but the spawner has replaced it and again holds three.
            Assert.Equal(3, spawner.childCount);
        }

        [Fact]
        public void LandingPlaysTheStagesFootstepsAndAFastFallRaisesSandInItsColours()
        {
            GameManager.CurrentGameType = GameType.VS_SINGLES;
            using var run = new GameRun("MiamiBeach");
            // Jump, then crouch while in the air, so the landing comes from a fast fall.
            run.Do("wait 0.1", "press 0 Jump", "wait 0.3", "release 0 Jump", "press 0 Crouch", "wait 0.3");
            Assert.Matches(@"\[sound\] SandStep\d", run.Output);
            GameObject sand = GameObject.Find("SandParticles");
            Color color = sand.GetComponent<ParticleSystem>().main.startColor.colorMax;
            Gradient gradient = LevelManager.instance.sandColorGradient;
            // The red channel lies between the gradient's two ends, and the alpha equals the
            // gradient's start. This needs Evaluate(1).r to be no greater than Evaluate(0).r.
            Assert.InRange(color.r, gradient.Evaluate(1).r, gradient.Evaluate(0).r);
            Assert.Equal(gradient.Evaluate(0).a, color.a);
        }
    }
}
