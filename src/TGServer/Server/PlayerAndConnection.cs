using TGServer.Library;
using Lidgren.Network;


namespace TGServer.Server {
    //플레이어와 Connection을 합한 객체.
    //이 프로젝트에서는 Connection capsule에 비밀번호 등 다른 정보들을 넣을수 없기 때문에,
    //이런 객체를 따로 만드었다.
    internal class PlayerAndConnection
    {
        /// <summary>
        /// Neither argument is checked for null, and both properties can be reassigned later.
        /// </summary>
        public PlayerAndConnection (Player player, NetConnection connection) {
            Player = player;
            Connection = connection;
        }

        public Player Player { get; set; }
        public NetConnection Connection { get; set; }
    }
}
