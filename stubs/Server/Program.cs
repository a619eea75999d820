// Stand-in for the outside servers (Firebase database/storage, FCM, SMS sign-in, the app's web API): entry point.
HappyMessenger.Server.StandInServer.Create(args).Run();
