// Stand-in for the game's servers: starts the login, world and battle servers in this process,
// all on 127.0.0.1, sharing one in-memory account store, and the QQ open web API's stand-in.
namespace DiceServer
{
    public sealed class Servers
    {
        public int LoginPort, WorldPort, BattlePort, QQApiPort;

        /// <summary>The accounts the servers share (lock Store.Sync to read or change them).</summary>
        public AccountStore Store { get; private set; }

        /// <summary>The battle server, whose match settings a test may tune.</summary>
        public BattleServer Battle
        {
            get { return battle; }
        }

        private LoginServer login;
        private WorldServer world;
        private BattleServer battle;
        private QQOpenApi qqApi;

        public WorldServer World
        {
            get { return world; }
        }

        /// <summary>
        /// Login listens on loginPort (the port the shipped Config names); world and battle on
        /// free ports that the login and world replies hand to the client; the QQ open web API on
        /// the port after the login port.
        /// </summary>
        public static Servers Start(int loginPort = 3320)
        {
            Servers s = new Servers();
            AccountStore store = new AccountStore(Tables.Load());
            s.Store = store;
            s.battle = new BattleServer();
            s.battle.Start();
            s.world = new WorldServer(store, s.battle);
            s.world.Start(0);
            s.login = new LoginServer(store, () => s.world.Port);
            s.login.Start(loginPort);
            s.qqApi = new QQOpenApi();
            s.qqApi.Start(s.login.Port + 1);
            s.LoginPort = s.login.Port;
            s.WorldPort = s.world.Port;
            s.BattlePort = s.battle.Port;
            s.QQApiPort = s.qqApi.Port;
            return s;
        }

        public void Stop()
        {
            login?.Stop();
            world?.Stop();
            battle?.Stop();
            qqApi?.Stop();
        }
    }
}
