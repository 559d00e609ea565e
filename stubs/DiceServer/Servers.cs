// Stand-in for the game's servers: starts the login, world and battle servers in this process,
// all on 127.0.0.1, sharing one in-memory account store.
namespace DiceServer
{
    public sealed class Servers
    {
        public int LoginPort, WorldPort, BattlePort;

        private LoginServer login;
        private WorldServer world;
        private BattleServer battle;

        /// <summary>
        /// Login listens on loginPort (the port the shipped Config names); world and battle on
        /// free ports that the login and world replies hand to the client.
        /// </summary>
        public static Servers Start(int loginPort = 3320)
        {
            Servers s = new Servers();
            AccountStore store = new AccountStore(Tables.Load());
            s.battle = new BattleServer();
            s.battle.Start();
            s.world = new WorldServer(store, s.battle);
            s.world.Start(0);
            s.login = new LoginServer(store, () => s.world.Port);
            s.login.Start(loginPort);
            s.LoginPort = s.login.Port;
            s.WorldPort = s.world.Port;
            s.BattlePort = s.battle.Port;
            return s;
        }

        public void Stop()
        {
            login?.Stop();
            world?.Stop();
            battle?.Stop();
        }
    }
}
