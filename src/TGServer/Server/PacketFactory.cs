using System;
using TGServer.Server.Commands;
using TGServer.Library;

namespace TGServer.Server
{
    //이 팩토리는 0이나 1같은 값으로 들어온 패킷 타입을 맞는 커맨드로 바꿔준다.
    //그밖에 커맨드를 순회하면서 찾아내던가 서버 초입에서 패킷을 커맨드를 바꿔주는 역할을한다.
    //static으로 만들어서 바로 리턴해준다.
    internal class PacketFactory
    {
        public PacketFactory()
        {

        }        
        //패킷 타입을 기반으로 커맨드를 return 해준다.
        public static Commands.ICommand GetCommand(PacketType packetType)
        {

            switch (packetType)
            {
                case PacketType.Login:
                    return new LoginCommand();
                case PacketType.Move:
                    return new MoveCommand();
                case PacketType.TurretMove:
                    return new TurretMoveCommand();
                case PacketType.Fire:
                    return new FireCommand();
                case PacketType.Dash:
                    return new DashCommand();
                case PacketType.TOPRANK:
                    return new TopRankCommand(packetType);
                case PacketType.PLAYERNAME:
                    return new PlayerNameCommand(packetType);
                default:
                    //만약 어떠한 패킷에 맞는 핸들러도 없다고 생각될때 예외를 throw 해준다.
                    throw new ArgumentOutOfRangeException("packetType -> " + packetType);
            }
        }
    }
}
