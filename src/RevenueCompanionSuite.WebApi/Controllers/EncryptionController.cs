/*
 * Exposes encryption-key operations over HTTP under api/Encryption, and every action requires an
 * authenticated caller. Each action hands its arguments to the injected IEncryptionService and
 * returns what the service gives back. The listing, lookup, key generation and decrypt actions
 * always answer 200 OK. The user-id, key creation and compromise actions copy the HTTP status from
 * the service response. The controller keeps no state of its own beyond the service reference, and
 * its actions need no particular call order.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using RevenueCompanionSuite.Application.DTOs.Encryption;
using RevenueCompanionSuite.Application.Enums;
using RevenueCompanionSuite.Application.Interfaces;
using RevenueCompanionSuite.Application.Interfaces.Repositories;
using RevenueCompanionSuite.Application.Interfaces.Services;
using RevenueCompanionSuite.Application.Wrappers;
using RevenueCompanionSuite.Domain.Entities.Security;

namespace RevenueCompanionSuite.WebApi.Controllers
{
    [ApiController]
    [Route("api/[controller]")]
    [Authorize]
    public class EncryptionController : ControllerBase
    {
        /// <summary>
        /// Set once by the constructor from dependency injection and then only read by the actions.
        /// </summary>
        private IEncryptionService _encryptionService;

        public EncryptionController(IEncryptionService encryptionService)
        {
            _encryptionService = encryptionService;
        }

        [HttpGet]
        [Route("GetAllInternalApiList")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        public async Task<IActionResult> GetAllInternalApiList()
        {
            // The result is wrapped in 200 OK whatever it contains, so a failure reported inside
            // it does not change the HTTP status. GetAllExternalApiList, GetApiKeyById and
            // VerifyAndDecrypt work the same way.
            var result = await _encryptionService.GetInternalApiKeyList();
            return Ok(result);
        }

        [HttpGet]
        [Route("GetAllExternalApiList")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        public async Task<IActionResult> GetAllExternalApiList()
        {
            var result = await _encryptionService.GetExternalApiKeyList();
            return Ok(result);
        }

        [HttpGet]
        [Route("GenerateRsaKeys")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        public async Task<IActionResult> GenerateEncryptionKey()
        {
            // The service call is not awaited, and its return value goes to Ok as it is.
            var response = _encryptionService.GenerateRsaKeys();
            return Ok(response);
        }

        [HttpGet]
        [Route("GetApiKeyById")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        public async Task<IActionResult> GetApiKeyById([FromQuery] string apiKey, EncryptionKeyType encryptionKeyType)
        {
            var result = await _encryptionService.GetApiKeyById(apiKey, encryptionKeyType);
            return Ok(result);
        }

        [HttpGet]
        [Route("VerifyAndDecrypt")]
        [ProducesResponseType(typeof(Response<object>), 200)]
        public async Task<IActionResult> VerifyAndDecrypt([FromQuery] string encryptedData, string signature, string senderKeyVersion, string serviceId)
        {
            // The decrypted payload is asked for as object, so the client gets whatever shape the
            // service produced rather than a fixed type.
            var result = await _encryptionService.VerifyAndDecrypt<object>(encryptedData, signature, senderKeyVersion, serviceId);
            return Ok(result);
        }

        [HttpGet]
        [Route("GetEncryptedUserId")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        public async Task<IActionResult> GetEncryptedUserId([FromQuery] string id, string serviceId)
        {
            var response = await _encryptionService.GetEncryptedUserId(id, serviceId);
            // The HTTP status comes from the service response, so an error code set by the service
            // reaches the client.
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost]
        [Route("CreateApplicationEncryptionKey")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        public async Task<IActionResult> CreateApplicationEncryptionKey([FromBody] EncryptionKeyRequest resquest, [FromQuery] EncryptionKeyType encryptionKeyType)
        {
            var response = await _encryptionService.CreateApplicationEncryptionKey(resquest, encryptionKeyType);
            return StatusCode(response.StatusCode, response);
        }

        [HttpPost]
        [Route("CompromiseApiKey")]
        [ProducesResponseType(typeof(Response<string>), 200)]
        public async Task<IActionResult> CompromiseApiKey([FromQuery] string apiKey)
        {
            // The key to mark as compromised is read from the query string of this POST.
            var response = await _encryptionService.CompromiseApiKey(apiKey);
            return StatusCode(response.StatusCode, response);
        }
    }
}
