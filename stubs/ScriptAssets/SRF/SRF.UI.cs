// Stand-in for the SRF.UI namespace of the debug-console store asset: the app's files import it but call none of
// its types, so only the namespace is declared here.
namespace SRF.UI
{
}
