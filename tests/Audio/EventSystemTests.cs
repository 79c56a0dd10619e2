using System;
using System.IO;
using FMOD;
using sydaro.sound;
using Sound = sydaro.sound.Sound;
using Xunit;

namespace Tests.Audio
{
    public class EventSystemTests
    {
        const string Category = "<guid/><volume_db>0</volume_db><pitch>0</pitch><maxplaybacks>0</maxplaybacks><maxplaybacks_behavior>steal_oldest</maxplaybacks_behavior>";
        const string SoundDef = "<guid/><type>randomnorepeat</type><spawntime_min>0</spawntime_min><spawntime_max>0</spawntime_max><spawn_max>1</spawn_max><mode>0</mode><pitch>0</pitch><pitch_randmethod>1</pitch_randmethod><pitch_randomization>0</pitch_randomization><volume_db>0</volume_db><volume_randomization>0</volume_randomization><position_randomization>0</position_randomization>";
        /// <summary>
        /// The event paths the tests use come from this XML: the project name, the nested
        /// eventgroup names, then the event name, as in test/menu/buttons/click.
        /// </summary>
        const string Project =
            "<project><name>test</name><guid/>" +
            "<eventcategory><name>sounds</name>" + Category + "<eventcategory><name>ui</name>" + Category + "</eventcategory></eventcategory>" +
            "<eventcategory><name>music</name>" + Category + "</eventcategory>" +
            "<sounddeffolder>" +
            "<sounddef><name>/click</name>" + SoundDef + "<waveform><filename>../blank.wav</filename><soundbankname>test</soundbankname><weight>100</weight></waveform></sounddef>" +
            "<sounddef><name>/theme</name>" + SoundDef + "<waveform><filename>../music/t1.wav</filename><soundbankname>test</soundbankname><weight>100</weight></waveform></sounddef>" +
            "</sounddeffolder>" +
            "<eventgroup><name>menu</name><guid/><eventgroup><name>buttons</name><guid/>" +
            "<event><name>click</name><guid/><category>sounds/ui</category>" +
            "<layer><name>layer00</name><controlparameter>rpm</controlparameter>" +
            "<sound><name>/click</name><loopmode>1</loopmode><loopcount2>-1</loopcount2><x>0</x><width>1</width></sound>" +
            "<envelope><name>env</name><controlparameter>rpm</controlparameter><dsp_name>Volume</dsp_name><point>0,0.2,0</point><point>1,1,0</point></envelope></layer>" +
            "<parameter><name>rpm</name><guid/><rangemin>0</rangemin><rangemax>8000</rangemax><rangespacing>0</rangespacing><velocity>0</velocity></parameter>" +
            "</event></eventgroup></eventgroup>" +
            "<eventgroup><name>music</name><guid/><event><name>theme</name><guid/><category>music</category>" +
            "<layer><name>layer00</name><sound><name>/theme</name><loopmode>0</loopmode><loopcount2>-1</loopcount2><x>0</x><width>1</width></sound></layer>" +
            "</event></eventgroup></project>";

        /// <summary>
        /// Runs once before the first test, so every test shares this project and the one sound
        /// manager's state.
        /// </summary>
        static EventSystemTests()
        {
            // Waves load through the game's services and the project through the sound manager, as at the start.
            GameDevice.Game();
            string dir = Path.Combine(AppContext.BaseDirectory, "Content", "AudioTests");
            Directory.CreateDirectory(dir);
            // The project is written as test.fdp while LoadEvents is given test.fev. The tests
            // rely on that path reaching this XML under Content.
            File.WriteAllText(Path.Combine(dir, "test.fdp"), Project);
            SoundManager.GetSoundManager().Init();
            SoundManager.GetSoundManager().LoadEvents("/AudioTests/test.fev", false);
        }

        [Fact]
        public void ProjectReadFromXmlGivesEventsByPathInTheirCategories()
        {
            Event click = SoundManager.GetSoundManager().GetEvent("test/menu/buttons/click");
            Assert.Equal("click", click.Name);
            Assert.Equal("ui", click.Category.Name);
            Assert.Equal("sounds", click.Category.Parent.Name);
            // master sits above the project's own top categories, though the XML does not declare
            // it.
            Assert.Equal("master", click.Category.Parent.Parent.Name);
            Assert.Equal("/click", click.Layers[0].Sounds[0].soundDef.Name);

            // A path must name every group. Leaving out buttons finds nothing.
            Assert.Null(SoundManager.GetSoundManager().GetEvent("test/menu/click"));
            Event missing;
            EventSystem es = SoundManager.GetSoundManager().GetEventSystem();
            Assert.Equal(FMOD_RESULT.FMOD_ERR_EVENT_NOTFOUND, es.getEvent("other/menu/buttons/click", EVENT_MODE.EVENT_DEFAULT, out missing));
            // The project name must match, and a bare event name is not found. On failure the out
            // value is null.
            Assert.Equal(FMOD_RESULT.FMOD_ERR_EVENT_NOTFOUND, es.getEvent("click", EVENT_MODE.EVENT_DEFAULT, out missing));
            Assert.Null(missing);
        }

        [Fact]
        public void StartAndRaceDataLoadWithEveryCategoryTheGameSets()
        {
            SoundManager sm = SoundManager.GetSoundManager();
            SoundLoader.LoadUIEvents();
            SoundLoader.LoadMusicEventsComposed();
            SoundLoader.LoadGameEvents();
            foreach (string path in new[] { "master", "sounds", "music", "sounds/ui", "sounds/in_game/engine" })
            {
                sm.SetCategoryVolume(path, 1.0f);
            }
            Assert.NotNull(new Sound(SoundLoader.GetUISoundSelect()).GetEvent());
            Assert.NotNull(new Sound(SoundLoader.GetRandomComposedMusicID()).GetEvent());
            Assert.NotNull(new Sound("effects/collisions/car_heavy").GetEvent());
        }

        [Fact]
        public void CategoryVolumesMultiplyDownTheTreeAndMuteStopsStart()
        {
            SoundManager sm = SoundManager.GetSoundManager();
            sm.SetCategoryVolume("master", 1.0f);
            sm.SetCategoryVolume("sounds", 0.8f);
            sm.SetCategoryVolume("sounds/ui", 0.5f);
            Sound click = new Sound("test/menu/buttons/click");
            Layer layer = click.GetEvent().Layers[0];

            click.SetVolume(0.55f);
            click.Start();
            // Layer volume follows the product of the category volumes from master down.
            Assert.Equal(0.2f, layer.Volume, 5);

            sm.SetCategoryVolume("sounds", 0.4f);
            // Halving sounds from 0.8 to 0.4 halves the layer from 0.2 to 0.1.
            Assert.Equal(0.1f, layer.Volume, 5);
            sm.SetCategoryVolume("music", 0.0f);
            // music is not above sounds/ui, so it has no effect here.
            Assert.Equal(0.1f, layer.Volume, 5);

            click.Stop();
            sm.UpdateInterpolatedUserProperties(true);
            sm.SetCategoryMute("sounds", true);
            sm.SetCategoryVolume("sounds/ui", 0.25f);
            click.Start();
            // While sounds is muted, Start does not apply the new ui volume, so the layer keeps
            // 0.1.
            Assert.Equal(0.1f, layer.Volume, 5);
            sm.SetCategoryMute("sounds", false);
            click.Start();
            // Once unmuted, halving ui from 0.5 to 0.25 halves 0.1 to 0.05.
            Assert.Equal(0.05f, layer.Volume, 5);
            click.Stop();
        }

        [Fact]
        public void MusicEventPlaysAfterStartAndIsReadyAfterStop()
        {
            // The sound manager is shared by every test in this class, so music is unmuted here
            // rather than assumed.
            SoundManager.GetSoundManager().SetCategoryMute("music", false);
            Sound theme = new Sound("test/music/theme");
            uint state;
            theme.GetEvent().getState(out state);
            Assert.Equal((uint)Event.FMOD_EVENT_STATE_READY, state);

            theme.Start();
            Assert.True(theme.IsPlaying());
            // Right after Start the track may still be queued rather than current, so either is
            // accepted.
            Assert.Equal("sounds/music/t1", FMOD_System.GetCurrentMusic() ?? FMOD_System.GetQueuedMusic());

            theme.Stop();
            Assert.False(theme.IsPlaying());
            theme.GetEvent().getState(out state);
            Assert.Equal((uint)Event.FMOD_EVENT_STATE_READY, state);
            Assert.Null(FMOD_System.GetCurrentMusic());
            Assert.Null(FMOD_System.GetQueuedMusic());
        }

        [Fact]
        public void ParameterValueIsClampedToItsRangeAndDrivesTheEnvelope()
        {
            Sound click = new Sound("test/menu/buttons/click");
            EventParameter load;
            // A name that is not one of the event's parameters gives FMOD_ERR_INVALID_PARAM.
            Assert.Equal(FMOD_RESULT.FMOD_ERR_INVALID_PARAM, click.GetEvent().getParameter("load", out load));
            Envelope envelope = click.GetEvent().Layers[0].Envelops[0];

            click.SetUserProperty("rpm", 4000f);
            // 4000 of the range 0..8000 is 0.5, and between the envelope points (0, 0.2) and (1,
            // 1) that gives 0.2 + 0.5 * 0.8 = 0.6.
            Assert.Equal(0.6f, envelope.Result, 5);

            click.SetUserProperty("rpm", 10000f);
            Assert.Equal(10000f, click.GetUserProperty("rpm"));
            // The property keeps 10000, but the envelope reads it clamped to 8000, which gives
            // 1.0.
            Assert.Equal(1.0f, envelope.Result, 5);
        }
    }
}
