// The support-service responses import this namespace; it declares no type of its own.
namespace MiraDex.Core.Plugins.Integrations.Zendesk.Responses;
