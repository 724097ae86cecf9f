using App.Escola.Model;
using App.Escola.Repository;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace App.Escola.Service
{
    /// <summary>
    /// Keeps each student's photo and thumbnail as Base64 in the local cache, downloaded from the
    /// same blob storage as the student cards.
    /// </summary>
    public class FotosService
    {
        private const string StorageFotos = "https://blobs.example/photos/";
        private const string StorageThumbs = "https://blobs.example/thumbs/";

        /// <summary>
        /// Stores a photo and a thumbnail row for the student, even when the download fails (with
        /// a null Foto), so the student still joins the list.
        /// </summary>
        public static async Task RegistrarCache(Aluno aluno)
        {
            var foto = new FotoApp { Id = aluno.Id, Foto = await AlunosService.ObterBase64(StorageFotos + aluno.Id.ToUpper()) };
            var repositorioFotos = new FotoAppRepository();
            if (await repositorioFotos.Get(aluno.Id) == null)
            {
                await repositorioFotos.Insert(foto);
            }
            else
            {
                await repositorioFotos.Update(foto);
            }

            var thumb = new FotoThumb { Id = aluno.Id, Foto = await AlunosService.ObterBase64(StorageThumbs + aluno.Id.ToUpper()) };
            var repositorioThumbs = new FotoThumbRepository();
            if (await repositorioThumbs.Get(aluno.Id) == null)
            {
                await repositorioThumbs.Insert(thumb);
            }
            else
            {
                await repositorioThumbs.Update(thumb);
            }
        }

        public static async Task<List<FotoThumb>> ListarThumb()
        {
            return await new FotoThumbRepository().List();
        }

        public static async Task<FotoApp> ObterApp(string idaluno)
        {
            var foto = await new FotoAppRepository().Get(idaluno);
            if (foto == null || string.IsNullOrEmpty(foto.Foto))
            {
                throw new Exception("O aluno não possui fotografia cadastrada.");
            }

            return foto;
        }
    }
}
