// Stand-in for the app's four HTTPS hosts (api-admin, watchers-api, messages-api and blobs
// .example), told apart by the Host header. The school's students and messages come from
// data/seed.json; what changes at run time is kept in data/state.json.
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;

var dataFolder = Environment.GetEnvironmentVariable("APPESCOLA_SERVER_DATA") ?? Path.GetFullPath("data");
var certFolder = Environment.GetEnvironmentVariable("APPESCOLA_SERVER_CERTS") ?? Path.GetFullPath("certs");
const string MessagesKey = "YOUR_MESSAGES_API_KEY";

var json = new JsonSerializerOptions(JsonSerializerDefaults.Web);
var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(Path.Combine(dataFolder, "seed.json")), json);
var statePath = Path.Combine(dataFolder, "state.json");
var state = File.Exists(statePath) ? JsonSerializer.Deserialize<State>(File.ReadAllText(statePath), json) : new State();
void Save() => File.WriteAllText(statePath, JsonSerializer.Serialize(state, json));

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 443, listen =>
    listen.UseHttps(X509Certificate2.CreateFromPemFile(Path.Combine(certFolder, "server.crt"), Path.Combine(certFolder, "server.key")))));
var app = builder.Build();

IResult Erro(string mensagem, string atributo, int status = 400) =>
    Results.Json(new[] { new { mensagem, atributo } }, statusCode: status);

Conta ContaDoToken(HttpRequest request)
{
    var token = request.Headers.Authorization.ToString().Replace("Bearer ", "").Trim();
    var sessao = state.Sessoes.FirstOrDefault(s => s.Token == token && s.Expira > DateTimeOffset.Now);
    return sessao == null ? null : state.Contas.FirstOrDefault(c => c.Id == sessao.IdConta);
}

Escola EscolaDe(Aluno aluno) => seed.Escolas.First(e => e.Id == aluno.IdInstituicao);
int AnoLetivo(string idaluno) => 2020 + (int)(ulong.Parse(idaluno, NumberStyles.HexNumber).ToString()[0] - '0');

object AlunoJson(Aluno aluno, string perfil) => new
{
    aluno.Id, aluno.IdInstituicao, NomeInstituicao = EscolaDe(aluno).Nome, aluno.Turma, aluno.Matricula, aluno.CPF,
    aluno.Nome, aluno.NomeSocial, aluno.Nascimento, aluno.Email, aluno.Celular, aluno.Fotografia, Perfil = perfil,
    CodigoUso = aluno.Matricula, Versao = "1", MensagensNovas = false, DNE = (string)null, Pago = false
};

List<MensagemSeed> MensagensDo(Aluno aluno) => seed.Mensagens
    .Where(m => m.IdAluno == aluno.Id || (m.IdAluno == null && m.IdInstituicao == aluno.IdInstituicao)).ToList();

object MensagemJson(MensagemSeed m, Aluno aluno, Guid idconta, bool anexos) => new
{
    m.Id, IdAluno = aluno.Id, m.Tipo, m.Assunto, m.Texto, m.DataHora, m.TipoRemetente,
    Leituras = state.Leituras.Count(l => l.IdMensagem == m.Id),
    Lido = state.Leituras.Any(l => l.IdMensagem == m.Id && l.IdConta == idconta),
    Anexo = m.Anexos.Count > 0,
    Anexos = anexos ? m.Anexos.Select(a => new { a.Id, IdMensagem = m.Id, a.Tipo, a.Descricao, Arquivo = "" }) : null
};

// The school days of the student's year, with a status and, on some days, access photos.
bool Falta(DateTime dia) => dia.Day % 10 == 7;
bool FotoEntrada(DateTime dia) => !Falta(dia) && dia.Day % 5 == 0;
bool FotoSaida(DateTime dia) => FotoEntrada(dia) && dia.Day % 2 == 0;

IEnumerable<object> Frequencias(Aluno aluno)
{
    var ano = AnoLetivo(aluno.Id);
    string[] semana = { "DOM", "SEG", "TER", "QUA", "QUI", "SEX", "SÁB" };
    for (var dia = new DateTime(ano, 1, 1); dia.Year == ano; dia = dia.AddDays(1))
    {
        if (dia.DayOfWeek == DayOfWeek.Saturday || dia.DayOfWeek == DayOfWeek.Sunday) continue;
        var falta = Falta(dia);
        var entrada = dia.Day % 10 == 3 ? "ATRASADA" : dia.Day % 10 == 8 ? "ADIANTADA" : "NORMAL";
        var saida = dia.Day % 10 == 9 ? "FORA DO HORÁRIO" : "NORMAL";
        var foto = $"https://blobs.example/attendance/{aluno.Id}/{dia:yyyyMMdd}";
        yield return new
        {
            Data = dia, Mes = dia.ToString("MM"), Dia = dia.ToString("dd"), DiaSemana = semana[(int)dia.DayOfWeek],
            Categoria = falta ? "FALTA" : "PRESENÇA",
            HoraEntrada = falta ? "" : "07:00", HoraSaida = falta ? "" : "12:00",
            Entrada = falta ? "" : entrada == "ATRASADA" ? "07:25" : entrada == "ADIANTADA" ? "06:40" : "06:55",
            Saida = falta ? "" : saida == "NORMAL" ? "12:05" : "13:30",
            TipoEntrada = falta ? "NÃO REGISTRADA" : entrada, TipoSaida = falta ? "NÃO REGISTRADA" : saida,
            ImagemEntrada = FotoEntrada(dia) ? foto + "-entrada" : "", ImagemSaida = FotoSaida(dia) ? foto + "-saida" : "",
            Alerta = falta, CorFundo = falta ? "#FFE0E0" : "White"
        };
    }
}

// A blank 1x1 PNG stands in for every image; documents carry a line of text.
var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==");
byte[] Documento(AnexoSeed anexo, MensagemSeed m) => anexo.Tipo switch
{
    "PDF" => Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj\n2 0 obj<</Type/Pages/Kids[3 0 R]/Count 1>>endobj\n3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 595 842]>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n"),
    "JPG" or "PNG" or "GIF" or "BMP" => png,
    _ => Encoding.UTF8.GetBytes($"{anexo.Descricao} - {m.Assunto}")
};

IResult Admin(HttpContext context, string path, JsonElement body)
{
    string Texto(string nome) => body.ValueKind == JsonValueKind.Object && body.TryGetProperty(nome, out var v) ? v.ToString() : null;
    var conta = ContaDoToken(context.Request);
    switch (path)
    {
        case "registrar":
            var email = Texto("email")?.Trim().ToLowerInvariant();
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(Texto("senha"))) return Erro("E-mail e senha são obrigatórios.", "email");
            if (state.Contas.Any(c => c.Email == email)) return Erro("E-mail já cadastrado.", "email");
            state.Contas.Add(new Conta { Id = Guid.NewGuid(), Nome = Texto("nome"), Email = email, Celular = Texto("celular"), Senha = Texto("senha"), Cadastro = DateTimeOffset.Now });
            Save();
            return Results.StatusCode(201);
        case "auth":
            var login = state.Contas.FirstOrDefault(c => c.Email == Texto("email")?.Trim().ToLowerInvariant() && c.Senha == Texto("senha"));
            if (login == null) return Erro("E-mail ou senha inválidos.", "senha");
            var sessao = new Sessao { Token = Convert.ToHexString(Guid.NewGuid().ToByteArray()) + Convert.ToHexString(Guid.NewGuid().ToByteArray()), IdConta = login.Id, Expira = DateTimeOffset.Now.AddDays(30) };
            state.Sessoes.Add(sessao);
            Save();
            return Results.Json(new { Access_Token = sessao.Token, Expires = sessao.Expira, Id = login.Id.ToString() });
        case "lembrarsenha":
            return state.Contas.Any(c => c.Email == Texto("email")?.Trim().ToLowerInvariant()) ? Results.Ok() : Erro("E-mail não cadastrado.", "email");
    }

    if (conta == null) return Results.StatusCode(403);
    switch (path)
    {
        case "obter":
            return Results.Json(new { conta.Id, conta.Nome, conta.Email, conta.Celular, conta.PushNotification, conta.Cadastro, Ativo = true, Sistema = context.Request.Headers["idsistema"].ToString() });
        case "alterar":
            conta.Nome = Texto("nome");
            conta.Celular = Texto("celular");
            break;
        case "alterarsenha":
            if (conta.Senha != Texto("senha")) return Erro("Senha atual não confere.", "senha");
            conta.Senha = Texto("senhanova");
            break;
        case "alterarpush":
            conta.PushNotification = body.GetProperty("pushnotification").GetBoolean();
            break;
        default:
            return Results.NotFound();
    }
    Save();
    return Results.Ok();
}

IResult Watchers(HttpContext context, string path, JsonElement body)
{
    var conta = ContaDoToken(context.Request);
    if (conta == null) return Results.StatusCode(403);
    var idaluno = body.ValueKind == JsonValueKind.Object && body.TryGetProperty("idaluno", out var id) ? id.ToString().ToUpperInvariant() : null;
    var vinculo = state.Vinculos.FirstOrDefault(v => v.IdConta == conta.Id && v.IdAluno == idaluno);
    switch (path)
    {
        case "observados":
            var alunos = state.Vinculos.Where(v => v.IdConta == conta.Id)
                .Select(v => AlunoJson(seed.Alunos.First(a => a.Id == v.IdAluno), v.Perfil)).ToList();
            return alunos.Count == 0 ? Results.NoContent() : Results.Json(alunos);
        case "observados/incluir":
            if (!seed.Alunos.Any(a => a.Id == idaluno)) return Erro("Aluno não encontrado", "idaluno");
            if (vinculo != null) return Erro("Aluno já cadastrado nesta conta.", "idaluno");
            state.Vinculos.Add(new Vinculo { IdConta = conta.Id, IdAluno = idaluno, Perfil = body.GetProperty("perfil").ToString() });
            Save();
            return Results.StatusCode(201);
        case "observados/excluir":
            if (!seed.Alunos.Any(a => a.Id == idaluno)) return Erro("Aluno não encontrado", "idaluno");
            if (vinculo == null) return Results.NotFound();
            state.Vinculos.Remove(vinculo);
            Save();
            return Results.Ok();
    }
    return Results.NotFound();
}

IResult Messages(HttpContext context, string[] path)
{
    var headers = context.Request.Headers;
    if (headers["x-functions-key"] != MessagesKey) return Results.StatusCode(401);
    if (path[0] == "downloadanexo" && path.Length == 2)
    {
        var mensagem = seed.Mensagens.FirstOrDefault(m => m.Anexos.Any(a => a.Id.ToString() == path[1]));
        return mensagem == null ? Results.NotFound() : Results.Bytes(Documento(mensagem.Anexos.First(a => a.Id.ToString() == path[1]), mensagem), "application/octet-stream");
    }

    var aluno = path.Length > 1 ? seed.Alunos.FirstOrDefault(a => a.Id == path[1].ToUpperInvariant()) : null;
    if (aluno == null) return Erro("Aluno não encontrado", "idaluno");
    if (headers["idescola"] != aluno.IdInstituicao || headers["anoletivo"] != AnoLetivo(aluno.Id).ToString())
        return Erro("Escola ou ano letivo não confere com o aluno.", "idescola");
    if (path[0] == "frequencia" && path.Length == 2) return Results.Json(Frequencias(aluno));
    if (path[0] != "caixapostal" || path.Length < 3 || !Guid.TryParse(path[2], out var idconta)) return Results.NotFound();
    if (!state.Vinculos.Any(v => v.IdConta == idconta && v.IdAluno == aluno.Id)) return Results.StatusCode(403);

    var mensagens = MensagensDo(aluno);
    if (path.Length == 3)
        return mensagens.Count == 0 ? Results.NoContent() : Results.Json(mensagens.Select(m => MensagemJson(m, aluno, idconta, false)));
    var lida = mensagens.FirstOrDefault(m => m.Id.ToString() == path[3]);
    if (lida == null) return Results.NotFound();
    state.Leituras.Add(new Leitura { IdConta = idconta, IdMensagem = lida.Id });
    Save();
    return Results.Json(MensagemJson(lida, aluno, idconta, true));
}

IResult Blobs(string[] path)
{
    if (path.Length < 2) return Results.NotFound();
    var aluno = seed.Alunos.FirstOrDefault(a => a.Id == path[1]);
    var existe = aluno != null && path[0] switch
    {
        "cards" => aluno.Cartao,
        "photos" or "thumbs" => aluno.Fotografia,
        "attendance" => path.Length == 3 && DateTime.TryParseExact(path[2].Split('-')[0], "yyyyMMdd", null, DateTimeStyles.None, out var dia)
            && dia.DayOfWeek != DayOfWeek.Saturday && dia.DayOfWeek != DayOfWeek.Sunday
            && (path[2].EndsWith("-entrada") ? FotoEntrada(dia) : path[2].EndsWith("-saida") && FotoSaida(dia)),
        _ => false
    };
    return existe ? Results.Bytes(png, "image/png") : Results.NotFound();
}

var gate = new object();
app.Run(async context =>
{
    var body = default(JsonElement);
    if (context.Request.ContentLength > 0)
        body = (await JsonDocument.ParseAsync(context.Request.Body)).RootElement;
    var path = context.Request.Path.Value.Trim('/');
    var parts = path.Split('/');
    IResult result;
    lock (gate)
    {
        result = context.Request.Host.Host switch
        {
            "api-admin.example" => Admin(context, path, body),
            "watchers-api.example" => Watchers(context, path, body),
            "messages-api.example" => Messages(context, parts),
            "blobs.example" => Blobs(parts),
            _ => Results.NotFound()
        };
    }
    await result.ExecuteAsync(context);
});

app.Run();

class Seed
{
    public List<Escola> Escolas { get; set; }
    public List<Aluno> Alunos { get; set; }
    public List<MensagemSeed> Mensagens { get; set; }
}

record Escola(string Id, string Nome);

class Aluno
{
    public string Id { get; set; }
    public string IdInstituicao { get; set; }
    public string Turma { get; set; }
    public string Matricula { get; set; }
    public string CPF { get; set; }
    public string Nome { get; set; }
    public string NomeSocial { get; set; }
    public DateTime Nascimento { get; set; }
    public string Email { get; set; }
    public string Celular { get; set; }
    public bool Fotografia { get; set; }
    public bool Cartao { get; set; }
}

class MensagemSeed
{
    public Guid Id { get; set; }
    public string IdAluno { get; set; }
    public string IdInstituicao { get; set; }
    public string Tipo { get; set; }
    public string TipoRemetente { get; set; }
    public DateTime DataHora { get; set; }
    public string Assunto { get; set; }
    public string Texto { get; set; }
    public List<AnexoSeed> Anexos { get; set; } = new();
}

record AnexoSeed(Guid Id, string Tipo, string Descricao);

class State
{
    public List<Conta> Contas { get; set; } = new();
    public List<Sessao> Sessoes { get; set; } = new();
    public List<Vinculo> Vinculos { get; set; } = new();
    public List<Leitura> Leituras { get; set; } = new();
}

class Conta
{
    public Guid Id { get; set; }
    public string Nome { get; set; }
    public string Email { get; set; }
    public string Celular { get; set; }
    public string Senha { get; set; }
    public bool PushNotification { get; set; }
    public DateTimeOffset Cadastro { get; set; }
}

class Sessao
{
    public string Token { get; set; }
    public Guid IdConta { get; set; }
    public DateTimeOffset Expira { get; set; }
}

class Vinculo
{
    public Guid IdConta { get; set; }
    public string IdAluno { get; set; }
    public string Perfil { get; set; }
}

class Leitura
{
    public Guid IdConta { get; set; }
    public Guid IdMensagem { get; set; }
}
