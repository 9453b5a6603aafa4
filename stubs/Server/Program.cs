// Stands in for the Solmedex Web API server: starts it on 127.0.0.1 with the seed beside it.
SolmedexServer.ApiServer.Build(args).Run();
