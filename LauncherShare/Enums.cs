using System.ComponentModel;

namespace Launcher.Share
{
    public enum Games
    {
        Launcher,
        [Description("Diablo II")]
        Diablo2
    }

    public enum Status { Jogar, Atualizar, Instalar, Baixando }

    public enum ModoExibicao { Janela, TelaCheia }

    /// <summary>Each description is the language's IETF tag.</summary>
    public enum Linguagem
    {
        [Description("pt-BR")]
        pt_BR,
        [Description("en-US")]
        en_US,
        [Description("es-ES")]
        ES
    }
}
