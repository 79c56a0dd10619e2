using System;
using System.IO;
using FMOD;
using Xunit;

namespace Tests.Audio
{
    public class EventSystemTests
    {
        const string Category = "<guid/><volume_db>0</volume_db><pitch>0</pitch><maxplaybacks>0</maxplaybacks><maxplaybacks_behavior>steal_oldest</maxplaybacks_behavior>";
        const string SoundDef = "<guid/><type>randomnorepeat</type><spawntime_min>0</spawntime_min><spawntime_max>0</spawntime_max><spawn_max>1</spawn_max><mode>0</mode><pitch>0</pitch><pitch_randmethod>1</pitch_randmethod><pitch_randomization>0</pitch_randomization><volume_db>0</volume_db><volume_randomization>0</volume_randomization><position_randomization>0</position_randomization>";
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

        static EventSystemTests()
        {
            // The event system loads its waves through the game's services, as at the start.
            if (tallavo.SYDARO.m_SYDARO == null)
            {
                new tallavo.SYDARO();
            }
            Directory.CreateDirectory(Path.Combine(AppContext.BaseDirectory, "AudioTests"));
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "AudioTests", "test.fdp"), Project);
        }

        static EventSystem LoadTestProject()
        {
            EventSystem es = FMOD_System.Create();
            es.init();
            EventProject project;
            Assert.Equal(FMOD_RESULT.FMOD_OK, es.load("AudioTests/test.fdp", false, out project));
            return es;
        }

        static Event GetEvent(EventSystem es, string name)
        {
            Event ev;
            Assert.Equal(FMOD_RESULT.FMOD_OK, es.getEvent(name, EVENT_MODE.EVENT_DEFAULT, out ev));
            return ev;
        }

        [Fact]
        public void ProjectReadFromXmlGivesEventsByPathInTheirCategories()
        {
            EventSystem es = LoadTestProject();
            Event click = GetEvent(es, "test/menu/buttons/click");
            Assert.Equal("click", click.Name);
            Assert.Equal("ui", click.Category.Name);
            Assert.Equal("sounds", click.Category.Parent.Name);
            Assert.Equal("master", click.Category.Parent.Parent.Name);
            Assert.Equal("/click", click.Layers[0].Sounds[0].soundDef.Name);

            Event missing;
            Assert.Equal(FMOD_RESULT.FMOD_ERR_EVENT_NOTFOUND, es.getEvent("test/menu/click", EVENT_MODE.EVENT_DEFAULT, out missing));
            Assert.Equal(FMOD_RESULT.FMOD_ERR_EVENT_NOTFOUND, es.getEvent("other/menu/buttons/click", EVENT_MODE.EVENT_DEFAULT, out missing));
            Assert.Null(missing);
        }

        [Fact]
        public void StartDataHasEveryCategoryTheGameSets()
        {
            EventSystem es = FMOD_System.Create();
            es.init();
            EventProject project;
            Assert.Equal(FMOD_RESULT.FMOD_OK, es.load("Content/published/sounds/ui/ui.fdp", false, out project));
            Assert.Equal(FMOD_RESULT.FMOD_OK, es.load("Content/published/sounds/music/music.fdp", false, out project));
            foreach (string path in new[] { "master", "sounds", "music", "sounds/ui", "sounds/in_game", "sounds/in_game/collisions",
                "sounds/in_game/powerups", "sounds/in_game/tyres", "sounds/in_game/vo", "sounds/in_game/engine", "sounds/vo_cinematic" })
            {
                EventCategory category;
                Assert.Equal(FMOD_RESULT.FMOD_OK, es.getCategory(path, out category));
            }
            GetEvent(es, "ui/generic/select");
            GetEvent(es, "music/music/main_menu");
        }

        [Fact]
        public void CategoryVolumesMultiplyDownTheTreeAndMuteStopsStart()
        {
            EventSystem es = LoadTestProject();
            EventCategory sounds, ui, music;
            es.getCategory("sounds", out sounds);
            es.getCategory("sounds/ui", out ui);
            es.getCategory("music", out music);
            Event click = GetEvent(es, "test/menu/buttons/click");

            click.setVolume(0.5f);
            sounds.setVolume(0.8f);
            ui.setVolume(0.5f);
            click.start();
            Assert.Equal(0.2f, click.Layers[0].Volume, 5);

            sounds.setVolume(0.4f);
            Assert.Equal(0.1f, click.Layers[0].Volume, 5);
            music.setVolume(0.0f);
            Assert.Equal(0.1f, click.Layers[0].Volume, 5);

            click.stop();
            es.update();
            sounds.setMute(true);
            ui.setVolume(0.25f);
            click.start();
            Assert.Equal(0.1f, click.Layers[0].Volume, 5);
            sounds.setMute(false);
            click.start();
            Assert.Equal(0.05f, click.Layers[0].Volume, 5);
        }

        [Fact]
        public void MusicEventPlaysAfterStartAndIsReadyAfterStop()
        {
            EventSystem es = LoadTestProject();
            Event theme = GetEvent(es, "test/music/theme");
            uint state;

            theme.getState(out state);
            Assert.Equal((uint)Event.FMOD_EVENT_STATE_READY, state);

            Assert.Equal(FMOD_RESULT.FMOD_OK, theme.start());
            theme.getState(out state);
            Assert.Equal((uint)EVENT_STATE.PLAYING, state);
            Assert.Equal("sounds/music/t1", FMOD_System.GetCurrentMusic() ?? FMOD_System.GetQueuedMusic());

            theme.stop();
            theme.getState(out state);
            Assert.Equal((uint)Event.FMOD_EVENT_STATE_READY, state);
            Assert.Null(FMOD_System.GetCurrentMusic());
            Assert.Null(FMOD_System.GetQueuedMusic());
        }

        [Fact]
        public void ParameterValueIsClampedToItsRangeAndDrivesTheEnvelope()
        {
            EventSystem es = LoadTestProject();
            Event click = GetEvent(es, "test/menu/buttons/click");
            EventParameter rpm;
            Assert.Equal(FMOD_RESULT.FMOD_ERR_INVALID_PARAM, click.getParameter("load", out rpm));
            Assert.Equal(FMOD_RESULT.FMOD_OK, click.getParameter("rpm", out rpm));
            Envelope envelope = click.Layers[0].Envelops[0];
            Assert.Equal(0.2f, envelope.Result, 5);

            rpm.setValue(4000f);
            Assert.Equal(0.6f, envelope.Result, 5);

            rpm.setValue(10000f);
            float value;
            rpm.getValue(out value);
            Assert.Equal(10000f, value);
            Assert.Equal(1.0f, envelope.Result, 5);
        }
    }
}
